// Stand-in-only answer object of the Facebook stand-in (Facebook SDK's result classes): the JSON an answer carries, as text and as a dictionary.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Facebook.Unity
{
    public class FacebookResult : ILoginResult, IGraphResult, IAppRequestResult
    {
        public FacebookResult(Dictionary<string, object> json, string error = null)
        {
            ResultDictionary = json;
            RawResult = JsonConvert.SerializeObject(json);
            Error = error;
        }

        public string Error { get; private set; }

        public bool Cancelled
        {
            get { return false; }
        }

        public string RawResult { get; private set; }

        public IDictionary<string, object> ResultDictionary { get; private set; }
    }
}
