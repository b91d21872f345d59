// Stand-in for UnityEngine.Material (Unity engine): shader properties kept as plain name/value lists.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private List<string> floatNames = new List<string>();
        private List<float> floatValues = new List<float>();
        private List<string> colorNames = new List<string>();
        private List<Color> colorValues = new List<Color>();

        /// <summary>The renderer this material was made for by its material getter, if any.</summary>
        internal Renderer owner;

        /// <summary>The main colour, the "_Color" property; white until set.</summary>
        public Color color
        {
            get => GetColor("_Color");
            set => SetColor("_Color", value);
        }

        public void SetFloat(string name, float value) => Set(floatNames, floatValues, name, value);

        public void SetColor(string name, Color value) => Set(colorNames, colorValues, name, value);

        public Color GetColor(string name)
        {
            int i = colorNames.IndexOf(name);
            return i < 0 ? Color.white : colorValues[i];
        }

        private static void Set<T>(List<string> names, List<T> values, string name, T value)
        {
            int i = names.IndexOf(name);
            if (i < 0)
            {
                names.Add(name);
                values.Add(value);
            }
            else
            {
                values[i] = value;
            }
        }
    }
}
