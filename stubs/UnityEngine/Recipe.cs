// Stand-in-only part of the Unity engine: how a scene or prefab object is built (name, components, children).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Stands for an object of a scene or prefab file: its name, the component types on it, its children and
    /// whether it starts active. Fields the file would have wired get blank placeholders; <see cref="Setup"/>
    /// gives the few references a placeholder can't.
    /// </summary>
    public class Recipe
    {
        public readonly string Name;
        public readonly Type[] Components;
        public readonly List<Recipe> Children = new List<Recipe>();
        public bool Active = true;
        /// <summary>Runs after the object, its children and its placeholders are built, before Awake.</summary>
        public Action<GameObject> Setup;

        public Recipe(string name, params Type[] components)
        {
            Name = name;
            Components = components;
        }

        public Recipe Add(params Recipe[] children)
        {
            Children.AddRange(children);
            return this;
        }

        /// <summary>Builds the object and its children; Awake and OnEnable come when the outermost build ends.</summary>
        internal GameObject Build(Transform parent, bool asset)
            => Engine.Build(() => BuildTree(parent, asset), go => new[] { go });

        private GameObject BuildTree(Transform parent, bool asset)
        {
            GameObject go = new GameObject(Name) { built = true, asset = asset };
            go.transform.SetParent(parent, false);
            foreach (Type type in Components)
            {
                go.AddComponent(type);
            }
            foreach (Recipe child in Children)
            {
                child.BuildTree(go.transform, asset);
            }
            Placeholders.Fill(go);
            Setup?.Invoke(go);
            go.SetActive(Active);
            return go;
        }
    }
}
