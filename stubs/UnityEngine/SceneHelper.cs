// Stand-in for Unity's scene file and its loading: play/ and tests put components into the scene, and empty references get what a scene would hold.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class SceneHelper
    {
        internal static readonly List<GameObject> added = new List<GameObject>();
        const int MaxDepth = 5; // blanks inside blanks, and nested [Serializable] values, stop here (against cycles)

        // Arrays whose length the code counts on (it indexes them by a fixed count, not by their Length); they get that many blanks.
        static readonly Dictionary<string, int> fixedLengths = new Dictionary<string, int>
        {
            ["Menu_Map.levelInfoStar"] = 5,              // LevelStarBarUpdate walks i < 5
            ["PopUpStatistics.starStates"] = 5,          // indexed by the level's star target (Menu_Map shows up to 5)
            ["HUD+MissionQuests.missionStars"] = 5,      // Done(index) by star target, as above
            ["Menu_Perk.ImagePerkActive"] = 3,           // indexed by the active perk slot (perk.perkActives = new Item[3])
            ["Menu_Armory.ActivePerksShow"] = 3,         // one per active perk slot, read with perkActives[i]
            ["Menu_Armory.ActivePerksPowerShow"] = 3,    // indexed like ActivePerksShow
            ["UILevelItem.Stars"] = 5,                   // Init walks i < 5 (a level's star targets)
        };

        // References a scene leaves empty unless it sets them: a tutorial hint without a target button (a menu hint) points at none.
        static readonly HashSet<string> leftEmpty = new HashSet<string> { "TutorialManager+TutorialSenario.buttonTarget" };

        // An inactive scene object holding the components (no Awake until Load).
        public static GameObject Add(string name, params Type[] components)
        {
            var go = new GameObject(name) { m_Active = false };
            foreach (var t in components) go.AddComponent(t);
            added.Add(go);
            return go;
        }

        // The objects of a scene file (a prefab-form JSON whose children are the scene's objects), inactive until Load.
        public static List<GameObject> Add(string sceneFile)
        {
            var scene = Resources.Parse(sceneFile, Path.GetFileName(sceneFile), false);
            scene.m_Active = false;
            var copy = Object.Instantiate(scene);
            var roots = copy.transform.children.Select(t => t.gameObject).ToList();
            foreach (var go in roots) { go.m_Active = false; go.transform.SetParent(null, false); }
            Object.Destroy(copy);
            added.AddRange(roots);
            return roots;
        }

        // Fills the empty references of the added components, then activates them in order (Awake, OnEnable; Start at the first frame).
        public static void Load()
        {
            var scene = added.SelectMany(g => g.comps).Where(c => !(c is Transform)).ToList();
            // Unity leaves a reference the scene did not set as null. Here it gets a scene
            // component or a new blank object.
            foreach (var c in added.SelectMany(g => g.GetComponentsInChildren<Component>(true)).Where(c => !(c is Transform)).ToList())
                FillFields(c, () => c.gameObject, scene, 0);
            foreach (var go in added.ToArray()) go.SetActive(true);
            added.Clear();
        }

        static void FillFields(object obj, Func<GameObject> holder, List<Component> scene, int depth)
        {
            // A reference to the component's own type (a root, a parent) links it to others of its kind: a scene leaves it empty.
            foreach (var f in Serialized.Fields(obj.GetType()).Where(f => !f.FieldType.IsInstanceOfType(obj) && !leftEmpty.Contains(f.DeclaringType.FullName + "." + f.Name)))
                f.SetValue(obj, Fill(f.GetValue(obj), f.FieldType, f.Name, f.DeclaringType.FullName + "." + f.Name, holder, scene, depth));
        }

        static object Fill(object v, Type t, string name, string key, Func<GameObject> holder, List<Component> scene, int depth)
        {
            if (typeof(Object).IsAssignableFrom(t))
                return v is Object o && o ? v : t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t) ? Blank(t, name, holder, scene, depth) : v;
            if (t.IsArray || Serialized.IsList(t))
            {
                var et = Serialized.ElementType(t);
                var list = (IList)Serialized.Normalize(v, t, depth);
                if (list.Count == 0 && fixedLengths.TryGetValue(key, out int n)) list = Array.CreateInstance(et, n);
                for (int i = 0; i < list.Count; i++)
                    list[i] = Fill(list[i], et, name + "[" + i + "]", "", Container(holder, name + "[" + i + "]", et), scene, depth);
                return list;
            }
            if (Serialized.IsComposite(t))
            {
                v = v ?? Serialized.New(t);
                if (depth < MaxDepth) FillFields(v, Container(holder, name, t), scene, depth + 1);
                return v;
            }
            return Serialized.Normalize(v, t, depth);
        }

        // Blanks inside a [Serializable] class or struct sit under an object of its own (made when first needed), as in a scene.
        static Func<GameObject> Container(Func<GameObject> holder, string name, Type t)
        {
            if (!Serialized.IsComposite(t)) return holder;
            GameObject made = null;
            return () =>
            {
                if (made == null) { made = new GameObject(name); made.transform.SetParent(holder().transform, false); }
                return made;
            };
        }

        static readonly Dictionary<Type, Type> concrete = new Dictionary<Type, Type>
        {
            [typeof(Graphic)] = typeof(Image), [typeof(MaskableGraphic)] = typeof(Image), [typeof(Selectable)] = typeof(Button),
            [typeof(Collider)] = typeof(BoxCollider), [typeof(Renderer)] = typeof(MeshRenderer),
        };

        // The scene's game component of exactly that type, or an engine component (Animator, Camera...) on the holder's own object, else a blank child object named after the field.
        static Object Blank(Type t, string name, Func<GameObject> holder, List<Component> scene, int depth)
        {
            bool engine = t.Assembly == typeof(Object).Assembly;
            if (!engine && scene.FirstOrDefault(c => c.GetType() == t) is Component found) return found;
            if (engine && t != typeof(GameObject) && t != typeof(Transform) && t != typeof(RectTransform) && holder().GetComponent(t) is Component own) return own;
            if (depth >= MaxDepth) return null;
            if (t.IsAbstract && !concrete.TryGetValue(t, out t)) return null;
            var go = new GameObject(name);
            go.transform.SetParent(holder().transform, false);
            if (t == typeof(GameObject)) return go;
            var c = t == typeof(Transform) ? go.transform : go.AddComponent(t);
            // UI objects as Unity's editor makes them: a Button with its Image and a Text child, a Slider with its fill.
            if (c is Selectable sel && sel.targetGraphic == null) sel.targetGraphic = go.AddComponent<Image>();
            if (c is Button) Child<Text>(go, "Text");
            if (c is Slider slider && slider.fillRect == null) slider.fillRect = Child<Image>(go, "Fill").rectTransform;
            FillFields(c, () => go, scene, depth + 1);
            return c;
        }

        static T Child<T>(GameObject parent, string name) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go.AddComponent<T>();
        }
    }
}
