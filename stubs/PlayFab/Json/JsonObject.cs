// Stand-in for PlayFab.Json.JsonObject (PlayFab SDK): a JSON object as a dictionary that prints as JSON text.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace PlayFab.Json
{
    public class JsonObject : Dictionary<string, object>
    {
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
