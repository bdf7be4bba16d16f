// Stand-in for the Unity engine: Object, GameObject, Component and MonoBehaviour, with the
// prefab cloning of Instantiate and the destroyed-is-null comparison.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        /// <summary>
        /// Each object keeps its own name here, so a component's name is not its GameObject's,
        /// unlike Unity, where the two are the same.
        /// </summary>
        public string name { get; set; }

        public static void Destroy(Object pObject, float pDelay = 0f)
        {
            // Only GameObjects can be destroyed in this stub, since a component throws on the
            // cast; Unity instead removes just that component.
            Host.ScheduleDestroy((GameObject)pObject, Time.time + pDelay);
        }

        public static T Instantiate<T>(T pOriginal) where T : Object
        {
            return Clone(pOriginal, null);
        }

        public static T Instantiate<T>(T pOriginal, Transform pParent) where T : Object
        {
            return Clone(pOriginal, pParent);
        }

        public static T Instantiate<T>(T pOriginal, Vector3 pPosition, Quaternion pRotation, Transform pParent) where T : Object
        {
            T copy = Clone(pOriginal, pParent);
            GameObjectOf(copy).transform.SetPositionAndRotation(pPosition, pRotation);
            return copy;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return Host.scene.Where(gameObject => gameObject.activeInHierarchy)
                .SelectMany(gameObject => gameObject.components.OfType<T>()).FirstOrDefault();
        }

        /// <summary>
        /// A destroyed object compares equal to null, as in Unity.
        /// </summary>
        public static bool operator ==(Object pLeft, Object pRight)
        {
            bool leftNull = pLeft is null || pLeft.destroyed;
            bool rightNull = pRight is null || pRight.destroyed;
            return leftNull || rightNull ? leftNull && rightNull : ReferenceEquals(pLeft, pRight);
        }

        public static bool operator !=(Object pLeft, Object pRight)
        {
            return !(pLeft == pRight);
        }

        public override bool Equals(object pOther)
        {
            return base.Equals(pOther);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Copies the hierarchy with new component instances, then their public and serialized
        /// fields, pointing each reference into the original at its copy.
        /// </summary>
        private static T Clone<T>(T pOriginal, Transform pParent) where T : Object
        {
            GameObject source = GameObjectOf(pOriginal);
            Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
            GameObject copy = CopyObject(source, copies);
            copy.name = source.name + "(Clone)";

            foreach (KeyValuePair<Object, Object> pair in copies)
            {
                if (pair.Key is Component component && !(component is Transform))
                {
                    CopyFields(component, pair.Value, copies);
                }
            }

            copy.transform.SetParent(pParent, false);
            return (T)copies[pOriginal];
        }

        private static GameObject GameObjectOf(Object pObject)
        {
            return (pObject as GameObject) ?? ((Component)pObject).gameObject;
        }

        private static GameObject CopyObject(GameObject pSource, Dictionary<Object, Object> pCopies)
        {
            GameObject copy = new GameObject(pSource.name) { tag = pSource.tag, layer = pSource.layer };
            copy.SetActive(pSource.activeSelf);
            copy.transform.CopyLocal(pSource.transform);
            pCopies[pSource] = copy;
            pCopies[pSource.transform] = copy.transform;

            foreach (Component component in pSource.components.Skip(1))
            {
                pCopies[component] = copy.AddComponent(component.GetType());
            }

            foreach (Transform child in pSource.transform.children)
            {
                CopyObject(child.gameObject, pCopies).transform.SetParent(copy.transform, false);
            }

            return copy;
        }

        private static void CopyFields(Object pSource, Object pCopy, Dictionary<Object, Object> pCopies)
        {
            for (Type type = pSource.GetType(); type != typeof(Component); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!field.IsPublic && !field.IsDefined(typeof(SerializeField)))
                    {
                        continue;
                    }

                    object value = field.GetValue(pSource);
                    if (value is Object reference)
                    {
                        value = pCopies.GetValueOrDefault(reference, reference);
                    }
                    else if (value is Object[] references)
                    {
                        Array array = Array.CreateInstance(field.FieldType.GetElementType(), references.Length);
                        for (int i = 0; i < references.Length; i++)
                        {
                            array.SetValue(references[i] is null ? null : pCopies.GetValueOrDefault(references[i], references[i]), i);
                        }
                        value = array;
                    }
                    else if (value != null && !field.FieldType.IsValueType && !(value is string))
                    {
                        // Events and collections keep the fresh instance of the copy.
                        continue;
                    }
                    field.SetValue(pCopy, value);
                }
            }
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private bool activeSelfValue = true;

        public string tag = "Untagged";
        public int layer;

        public GameObject(string pName = "GameObject", params Type[] pComponents)
        {
            name = pName;
            AddComponent(typeof(Transform));
            foreach (Type type in pComponents)
            {
                AddComponent(type);
            }
            Host.scene.Add(this);
        }

        public Transform transform
        {
            get { return (Transform)components[0]; }
        }

        public bool activeSelf
        {
            get { return activeSelfValue; }
        }

        public bool activeInHierarchy
        {
            get { return activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool pValue)
        {
            activeSelfValue = pValue;
        }

        public Component AddComponent(Type pType)
        {
            // No Awake runs inside this call, unlike Unity, which calls it during AddComponent
            // when the object is active.
            Component component = (Component)Activator.CreateInstance(pType, true);
            component.owner = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentsInChildren<T>().FirstOrDefault();
        }

        /// <summary>
        /// This object and its children, depth first, skipping inactive ones.
        /// </summary>
        public T[] GetComponentsInChildren<T>()
        {
            List<T> found = new List<T>();
            if (activeInHierarchy)
            {
                Collect(found);
            }
            return found.ToArray();
        }

        private void Collect<T>(List<T> pFound)
        {
            pFound.AddRange(components.OfType<T>());
            foreach (Transform child in transform.children)
            {
                if (child.gameObject.activeSelf)
                {
                    child.gameObject.Collect(pFound);
                }
            }
        }
    }

    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject
        {
            get { return owner; }
        }

        public Transform transform
        {
            get { return owner.transform; }
        }

        public string tag
        {
            get { return owner.tag; }
        }

        public T GetComponent<T>()
        {
            return owner.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return owner.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return owner.GetComponentsInChildren<T>();
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken;
        internal bool started;
    }
}
