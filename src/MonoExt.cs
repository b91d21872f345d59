using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace BAT
{
    /// <summary>
    /// Helpers that find, cache and add components on the scene, run delayed actions, clone objects
    /// and vibrate the device.
    /// </summary>
    public static class MonoExt
    {
        /// <summary>
        /// Uses Unity's overloaded null check, so a destroyed component or one whose GameObject is
        /// gone counts as destroying even though the C# reference is still set.
        /// </summary>
        public static bool IsDestroying<T>(this T component) where T : Component
        {
            return component == null || component.gameObject == null;
        }
        
        /// <summary>
        /// Equivalent to GetComponent but adds the component if it doesn't exist instead of returning null<br/>
        ///
        /// Example:<br/>
        /// Collider col = this.gameObject.GetOrAddComponent&lt;Collider&gt;();<br/>
        /// </summary>
        public static T GetOrAddComponent<T>(this Component beh) where T : Component
        {
            var returnValue = beh.GetComponent<T>();
            // Object.Equals goes through Unity's overloaded equality, so a destroyed component
            // also counts as missing and a new one is added.
            if ( Equals(returnValue, null) )
                returnValue = beh.gameObject.AddComponent<T>();

            return returnValue;
        }

        /// <summary>
        /// Finds and cached component on gameObject if it exists.<br/>
        /// Returns null if component doesn't exist.<br/>
        ///
        /// Example:<br/>
        /// SomeType comp;<br/>
        ///
        /// comp = this.gameObject.GetComponent(ref comp);
        /// </summary>
        public static T GetComponent<T>(this Component component, ref T cachedComponent) where T : Component
        {
            // Once the cache holds a value it is returned without another lookup, even if that
            // component has since been destroyed, because the check goes through Unity's equality.
            if ( !Equals( cachedComponent, null ) )
                return cachedComponent;

            if ( component.IsDestroying() )
                return null;

            // The cache stays null when nothing is found, so every later call searches again until
            // a component appears.
            cachedComponent = component.gameObject.GetComponent<T>();
            return cachedComponent;
        }

        /// <summary>
        /// Finds and cached component on the child object if the component exists.<br/>
        /// Returns null if component doesn't exist.<br/>
        ///
        /// Example:<br/>
        /// public RectTransform content;<br/>
        /// SomeType comp;<br/>
        ///
        /// content.GetComponentInChildren(ref comp);
        /// </summary>
        /// <param name="component">Component of GameObject</param>
        /// <param name="cachedComponent"><see cref="Component"/>Found Component</param>
        /// <param name="includeInactive">Will include inactive child GameObjects</param>
        /// <typeparam name="T"><see cref="Component"/>Type of component to search for</typeparam>
        public static T GetComponentInChildren<T>(this Component component, ref T cachedComponent, bool includeInactive = true) where T : Component
        {
            if ( !Equals( cachedComponent, null ) )
                return cachedComponent;

            if ( component.IsDestroying() )
                return null;

            cachedComponent = component.gameObject.GetComponentInChildren<T>(includeInactive);
            return cachedComponent;
        }
        

        /// <summary>
        /// Finds and cached component on the parent gameObject if it exists<br/>
        /// Returns null if component doesn't exist
        ///
        /// Example: <br/>
        /// public RectTransform content;<br/>
        /// SomeType comp;<br/>
        ///
        /// content.GetComponentInParent(ref comp);
        /// </summary>
        /// <param name="component">Component of GameObject</param>
        /// <param name="cachedComponent"><see cref="Component"/>Found Component</param>
        /// <typeparam name="T"><see cref="Component"/>Type of component to search for</typeparam>
        public static T GetComponentInParent<T>(this Component component, ref T cachedComponent) where T : Component
        {
            if ( !Equals( cachedComponent, null ) )
                return cachedComponent;
            
            if ( component.IsDestroying() )
                return null;

            cachedComponent = component.gameObject.GetComponentInParent<T>();
            return cachedComponent;
        }

        /// <summary>
        /// Gets and caches all child components till the last children object should include inactive
        /// </summary>
        public static List<T> GetComponentsInChildren<T>(this Component component, ref List<T> cachedComponent, bool includeInactive = true) where T : Component
        {
            if ( !Equals( cachedComponent, null ) )
                return cachedComponent;
            
            if ( component.IsDestroying() )
                return null;
            
            // Always true here, since a non-null list was already returned above; a new list is
            // created for the lookup to fill.
            if ( cachedComponent == null )
                cachedComponent = new List<T>();

            // The list overload of GetComponentsInChildren fills the given list instead of
            // creating a new array.
            component.gameObject.GetComponentsInChildren(includeInactive, cachedComponent);
            return cachedComponent;
        }

        /// <summary>
        /// Finds and cached component on gameObject if it exists otherwise adds a new one
        /// to this gameObject<br/>
        /// Returns null only if the component is being destroyed.<br/>
        ///
        /// Example:<br/>
        /// SomeType comp;<br/>
        ///
        /// comp = this.gameObject.GetOrAddComponent(ref comp);
        /// </summary>
        public static T GetOrAddComponent<T>(this Component component, ref T cachedComponent) where T : Component
        {
            if ( !Equals( cachedComponent, null ) )
                return cachedComponent;
            
            if ( component.IsDestroying() )
                return null;

            cachedComponent = component.GetOrAddComponent<T>();
            return cachedComponent;
        }


        /// <summary>
        /// Finds and cached component on this scene<br/>
        /// Returns null if component doesn't exist.<br/>
        /// </summary>
        public static T FindComponent<T>(this Component beh, ref T cachedComponent) where T : Component
        {
            if ( !Equals( cachedComponent, null ) )
                return cachedComponent;

            cachedComponent = UnityEngine.Object.FindObjectOfType<T>();
            return cachedComponent;
        }

        /// <summary>
        /// Finds and cached component in the children of the given name
        /// </summary>
        public static T FindComponentInChildren<T>(this Component beh, ref T cachedComponent, string name) where T : Component
        {
            if ( !Equals( cachedComponent, null ) )
                return cachedComponent;

            // GameObject.Find only sees active objects; if none has this name, null is returned.
            var found = GameObject.Find( name );
            cachedComponent = found != null ? found.GetComponentInChildren<T>() : null;
            return cachedComponent;
        }

        /// <summary>
        /// Finds a component by name from an array of multiple components
        /// </summary>
        /// <param name="components">array to search</param>
        /// <param name="name">name of element to search for</param>
        /// <param name="isStrongNameMatching">search has to be exactly the same string comparison as name parameter value</param>
        /// <typeparam name="T">element type of components and return type</typeparam>
        private static T FindComponentsByName<T>(IEnumerable<T> components, string name, bool isStrongNameMatching) where T : Component
        {
            foreach ( var comp in components )
            {
                // Returns the first match in order, so with loose matching a name such as "Btn"
                // also matches "BtnClose".
                if ( isStrongNameMatching )
                {
                    if ( comp.name.Equals( name ) )
                        return comp;
                }
                else
                {
                    if ( comp.name.Contains( name ) )
                        return comp;
                }
            }
            return null;
        }

        /// <summary>
        /// Get a component from an object by name
        /// </summary>
        /// <param name="isStrongNameMatching">requires an exact name match if true</param>
        public static T GetComponentByName<T>(this Component beh, string name, bool isStrongNameMatching = false) where T : Component
        {
            var components = beh.GetComponents<T>();
            return FindComponentsByName(components, name, isStrongNameMatching);
        }

        /// <summary>
        /// Gets a component in a child object by name
        /// </summary>
        /// <param name="isStrongNameMatching">requires an exact name match if true</param>
        /// <param name="includeInactive">includes inactive objects into the search</param>
        /// <typeparam name="T">Type of component we search for</typeparam>
        public static T GetComponentInChildrenByName<T>(this Component beh, string name, bool isStrongNameMatching = false, bool includeInactive = true) where T : Component
        {
            var components = beh.GetComponentsInChildren<T>(includeInactive);
            return FindComponentsByName(components, name, isStrongNameMatching);
        }

        /// <summary>
        /// Gets a component in a parent object by name
        /// </summary>
        /// <param name="isStrongNameMatching">requires an exact name match if true</param>
        /// <param name="includeInactive">includes inactive objects into the search</param>
        /// <typeparam name="T">Type of component we search for</typeparam>
        public static T GetComponentInParentByName<T>(this Component beh, string name, bool isStrongNameMatching = false, bool includeInactive = true) where T : Component
        {
            var components = beh.GetComponentsInParent<T>(includeInactive);
            return FindComponentsByName(components, name, isStrongNameMatching);
        }
        
        
        /// <summary>
        /// Finds all transform roots and returns them as a list
        /// </summary>
        public static List<Transform> FindRoots()
        {
            // FindObjectsOfType skips inactive objects, so roots whose whole hierarchy is inactive
            // are not found.
            Transform[] allTransforms = UnityEngine.Object.FindObjectsOfType<Transform>();
            var rootTransforms = new List<Transform>();
            
            foreach (var transform in allTransforms)
            {
                // A transform's parent is never itself, so this branch does not run; each root is
                // added by the else branch, which also drops duplicates.
                if ( transform.parent == transform && transform.root == transform )
                {
                    rootTransforms.Add(transform);
                }
                else
                {
                    Transform otherTransform = transform.root;
                    // List.Contains is linear, so this loop is quadratic in the number of
                    // transforms in the scene.
                    if (!rootTransforms.Contains(otherTransform))
                        rootTransforms.Add(otherTransform);
                }
            }

            return rootTransforms;
        }

        /// <summary>
        /// Finds scripts that have an attribute of exactly the given type
        /// </summary>
        /// <typeparam name="T">Type of attribute to search for</typeparam>
        public static List<MonoBehaviour> FindAllScriptsWithAttribute<T>() where T : Attribute
        {
            var matches = new List<MonoBehaviour>();
            var transforms = FindRoots();

            foreach (var root in transforms)
            {
                // Passing true includes inactive children below each root.
                var components = root.GetComponentsInChildren<MonoBehaviour>(true);

                matches.AddRange(GetNeededComponentsWithAttribute<T>(components).ToList());
            }

            return matches;
        }
        
        /// <summary>
        /// Finds scripts that derive from given type
        /// </summary>
        /// <typeparam name="T">Type of component to search for</typeparam>
        public static List<T> FindAllScriptsWithComponent<T>()
        {
            var matches = new List<T>();
            var transforms = FindRoots();

            foreach (var root in transforms)
            {
                var components = root.GetComponentsInChildren<T>(true);
                
                matches.AddRange(components);
            }

            return matches;
        }

        /// <summary>
        /// Picks the monobehaviour components that carry the given attribute
        /// </summary>
        /// <param name="components">Array of components to check</param>
        private static List<MonoBehaviour> GetNeededComponentsWithAttribute<T>(MonoBehaviour[] components)
        {
            var matches = new List<MonoBehaviour>();

            foreach ( var comp in components )
            {
                // Components whose script is missing come back as null entries and are skipped.
                if ( comp == null )
                    continue;

                var hasNeededAttribute = false;
                var attributes = Attribute.GetCustomAttributes(comp.GetType());

                for ( int i = 0; i < attributes.Length; i++ )
                {
                    var att = attributes[i];

                    // An exact type match, so attributes that derive from T do not count.
                    if ( att.GetType() != typeof( T ) )
                        continue;

                    hasNeededAttribute = true;
                    break;
                }

                if ( hasNeededAttribute )
                    matches.Add( comp );
            }

            return matches;
        }
        
        public static void InvokeAction<T>(this MonoBehaviour behaviour, Action<T> action, float delay, T arg)
        {
            behaviour.StartCoroutine(InvokeImpl(action, delay, arg));
        }

        private static IEnumerator InvokeImpl<T>(Action<T> action, float delay, T arg)
        {
            // A negative delay waits one frame; a delay of zero still goes through WaitForSeconds.
            if ( delay < 0 )
                yield return null;
            else
                yield return new WaitForSeconds(delay);

            // The coroutine runs on the behaviour it was started on, so the action is dropped if
            // that behaviour is disabled or destroyed first.
            action?.Invoke(arg);
        }
        
        /// <summary>
        /// Runs the action on the next frame.
        /// </summary>
        public static void InvokeAction(this MonoBehaviour behaviour, Action action)
        {
            behaviour.InvokeAction(action, -1f);
        }

        public static void InvokeAction(this MonoBehaviour behaviour, Action action, float delay)
        {
            behaviour.StartCoroutine(InvokeImpl(action, delay));
        }

        private static IEnumerator InvokeImpl(Action action, float delay)
        {
            if ( delay < 0 )
                yield return null;
            else
                yield return new WaitForSeconds(delay);

            action?.Invoke();
        }

        public static T GetInstanceSameParent<T>(this T obj, bool activate) where T : Component
        {
            // Passing false keeps local position, rotation and scale, so the clone overlaps the
            // original under the same parent.
            T newObj = UnityEngine.Object.Instantiate(obj, obj.transform.parent, false);

            if ( activate ) newObj.gameObject.SetActive(true);
            
            return newObj;
        }

        
        // Vibration module 
        public static void Vibrate(this MonoBehaviour behaviour, float duration)
        {
            behaviour.StartCoroutine(Vibrate(duration));
        }

        public static IEnumerator Vibrate(float duration)
        {
            // Handheld.Vibrate runs every frame until the duration is used up, and at least once,
            // even with a duration of zero.
            while ( duration >= 0 )
            {
                Handheld.Vibrate();
                // Time.deltaTime is scaled, so with timeScale 0 the loop never ends.
                duration -= Time.deltaTime;
                yield return null;
            }
        }
    }
}
