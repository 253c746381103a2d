// Stand-in for Unity's prefab assets: builds a prefab tree (outside the scene) from the plain-text prefab format.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Host
{
    /// <summary>
    /// One line per object, two spaces of indent per level: <c>Name: Component, Component(Field=value; Field2=value)</c>.
    /// Component names are simple type names from the loaded assemblies; a member is a field or settable property. A
    /// value is a number, true/false, an enum name, a string, numbers separated by commas (Vector2, Vector3, Color), or
    /// for an object member a path of names inside the prefab (from its root, else from the object; "." is the object)
    /// or a Resources path loaded with the member's type. Blank lines and lines starting with # are skipped.
    /// </summary>
    internal static class PrefabLoader
    {
        private static readonly Dictionary<string, Type> TypeCache = new Dictionary<string, Type>();

        /// <summary>Builds the tree and hands its root to register (so a prefab can name itself) before setting the fields.</summary>
        internal static GameObject Load(string path, string[] lines, Action<GameObject> register)
        {
            List<GameObject> stack = new List<GameObject>();
            List<(Component, string, string)> fields = new List<(Component, string, string)>();
            GameObject root = null;

            foreach (string line in lines)
            {
                string trimmed = line.Trim();

                if (trimmed.Length == 0 || trimmed.StartsWith("#"))
                {
                    continue;
                }

                int depth = (line.Length - line.TrimStart(' ').Length) / 2;
                int colon = trimmed.IndexOf(':');
                string name = colon < 0 ? trimmed : trimmed.Substring(0, colon).Trim();
                List<(Type, string)> components = colon < 0 ? new List<(Type, string)>() : ParseComponents(path, trimmed.Substring(colon + 1));

                if (depth > stack.Count || (depth == 0 && root != null))
                {
                    throw new FormatException("Prefab " + path + ": bad indent at '" + line + "'");
                }

                stack.RemoveRange(depth, stack.Count - depth);
                GameObject parent = depth == 0 ? null : stack[depth - 1];
                bool rect = components.Any(c => SceneState.NeedsRectTransform(c.Item1)) || parent?.transform is RectTransform;
                GameObject gameObject = new GameObject(name, rect, true);

                if (parent != null)
                {
                    gameObject.transform.ParentValue = parent.transform;
                    parent.transform.Children.Add(gameObject.transform);
                }

                foreach ((Type type, string settings) in components)
                {
                    Component component = gameObject.AddComponent(type);

                    foreach (string setting in settings.Split(';').Select(s => s.Trim()).Where(s => s.Length > 0))
                    {
                        int equals = setting.IndexOf('=');
                        fields.Add((component, setting.Substring(0, equals).Trim(), setting.Substring(equals + 1).Trim()));
                    }
                }

                stack.Add(gameObject);
                root = root ?? gameObject;
            }

            register(root);

            // Fields are set once the whole tree exists, so paths can name any object in it.
            foreach ((Component component, string field, string value) in fields)
            {
                SetMember(path, root, component, field, value);
            }

            return root;
        }

        private static List<(Type, string)> ParseComponents(string path, string text)
        {
            List<(Type, string)> result = new List<(Type, string)>();
            int depth = 0;
            int start = 0;

            for (int i = 0; i <= text.Length; i++)
            {
                if (i == text.Length || (text[i] == ',' && depth == 0))
                {
                    string part = text.Substring(start, i - start).Trim();
                    start = i + 1;

                    if (part.Length == 0)
                    {
                        continue;
                    }

                    int open = part.IndexOf('(');
                    string typeName = open < 0 ? part : part.Substring(0, open).Trim();
                    string settings = open < 0 ? string.Empty : part.Substring(open + 1, part.LastIndexOf(')') - open - 1);
                    result.Add((FindType(path, typeName), settings));
                }
                else if (text[i] == '(')
                {
                    depth++;
                }
                else if (text[i] == ')')
                {
                    depth--;
                }
            }

            return result;
        }

        private static Type FindType(string path, string name)
        {
            if (!TypeCache.TryGetValue(name, out Type found))
            {
                found = AppDomain.CurrentDomain.GetAssemblies()
                    .SelectMany(a =>
                    {
                        try
                        {
                            return a.GetTypes();
                        }
                        catch (ReflectionTypeLoadException e)
                        {
                            return e.Types.Where(t => t != null).ToArray();
                        }
                    })
                    .FirstOrDefault(t => t.Name == name && typeof(Component).IsAssignableFrom(t));
                TypeCache[name] = found;
            }

            return found ?? throw new FormatException("Prefab " + path + ": no component type named " + name);
        }

        private static void SetMember(string path, GameObject root, Component component, string name, string value)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.IgnoreCase;
            Type type = component.GetType();
            FieldInfo field = null;
            PropertyInfo property = null;

            // Any field, public or private, and any writable property can be set here. The name is
            // matched ignoring case, from the component's own type up through its base types.
            // Unity's prefab data fills only public or [SerializeField] fields, by exact name, and
            // never calls property setters.
            for (Type t = type; t != null && field == null && property == null; t = t.BaseType)
            {
                field = t.GetField(name, flags | BindingFlags.DeclaredOnly);
                property = field == null ? t.GetProperty(name, flags | BindingFlags.DeclaredOnly) : null;
            }

            if (field == null && (property == null || !property.CanWrite))
            {
                throw new FormatException("Prefab " + path + ": " + type.Name + " has no settable member " + name);
            }

            Type memberType = field?.FieldType ?? property.PropertyType;
            object converted = Convert(root, component.gameObject, memberType, value);

            if (field != null)
            {
                field.SetValue(component, converted);
            }
            else
            {
                property.SetValue(component, converted);
            }
        }

        private static object Convert(GameObject root, GameObject self, Type type, string value)
        {
            if (type == typeof(string))
            {
                return value;
            }

            if (type.IsEnum)
            {
                return Enum.Parse(type, value, true);
            }

            if (type == typeof(bool))
            {
                return value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase);
            }

            if (type.IsPrimitive)
            {
                return System.Convert.ChangeType(double.Parse(value, CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture);
            }

            if (type == typeof(Vector2) || type == typeof(Vector3) || type == typeof(Color))
            {
                object[] numbers = value.Split(',').Select(n => (object)float.Parse(n, CultureInfo.InvariantCulture)).ToArray();
                return Activator.CreateInstance(type, numbers);
            }

            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                Transform found = value == "." ? self.transform : root.transform.Find(value) ?? self.transform.Find(value);

                if (found != null)
                {
                    return type == typeof(GameObject) ? (object)found.gameObject : found.gameObject.GetComponent(type);
                }
            }

            return Resources.Load(value, type);
        }
    }
}
