using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BAT.AI
{
    /// <summary>
    /// The "ai" config. Branches can't nest in JSON kept by Unity's rules, so the templates' parts
    /// name their children by partId: shared parts are listed once in parts, and a template's own
    /// parts can be named as well.
    /// </summary>
    [Serializable]
    public class sAIManagerData : ISData
    {
        public List<sAITemplate> templates = new List<sAITemplate>();
        public List<sAITemplatePart> parts = new List<sAITemplatePart>();

        /// <summary>
        /// Links every branch to its child parts and returns the data the AI manager works with.
        /// </summary>
        public AIManagerData GetAIManager()
        {
            var data = new AIManagerData { templates = templates, parts = parts };
            foreach (var template in templates)
            {
                var known = template.parts.Concat(parts).Where(x => !string.IsNullOrEmpty(x.partId)).ToList();
                foreach (var part in template.parts)
                {
                    Link(part, known, new HashSet<sAITemplatePart>());
                }
            }
            return data;
        }

        private static void Link(sAITemplatePart part, List<sAITemplatePart> known, HashSet<sAITemplatePart> path)
        {
            if (!path.Add(part))
            {
                Debug.LogWarningFormat("ai: part \"{0}\" contains itself", part.partId);
                return;
            }
            part.children = new List<sAITemplatePart>();
            foreach (var childId in part.childParts)
            {
                var child = known.FirstOrDefault(x => x.partId == childId);
                if (child == null)
                {
                    Debug.LogWarningFormat("ai: no part with id \"{0}\"", childId);
                    continue;
                }
                if (path.Contains(child))
                    continue;
                Link(child, known, path);
                part.children.Add(child);
            }
            path.Remove(part);
        }
    }
}
