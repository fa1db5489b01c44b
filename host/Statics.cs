// A fresh start in the same process: the game's static fields are put back to the values they had before the
// first run, so that each GameHost starts like a new program.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Host
{
    static class Statics
    {
        /// <summary>
        /// Each non-constant static field of the game assembly with a copy of its value as captured
        /// on the first Restore; null until then, and filled only once.
        /// </summary>
        static List<(FieldInfo field, object value)> _initial;

        /// <summary>
        /// The first call only records: it runs every class constructor, snapshots the fields and
        /// returns. Every later call writes the snapshot back, so the first call must come before
        /// the game changes any static state.
        /// </summary>
        internal static void Restore()
        {
            Assembly game = typeof(MainScript).Assembly;
            if (_initial == null)
            {
                _initial = new List<(FieldInfo, object)>();
                // Open generic types are skipped, since their static fields belong to each closed
                // type and cannot be read here.
                foreach (Type t in game.GetTypes().Where(t => !t.ContainsGenericParameters))
                {
                    // Forces static initialization now, so the snapshot holds initialized values
                    // rather than defaults; a type whose initializer throws stops the capture
                    // here.
                    RuntimeHelpers.RunClassConstructor(t.TypeHandle);
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsLiteral) _initial.Add((f, Copy(f.GetValue(null))));
                }
                return;
            }
            foreach (var (field, value) in _initial)
            {
                // A settable field gets a fresh copy on every restore, so changes made during one
                // run never reach the snapshot. A readonly field cannot take a new object, so only
                // a list or array in it is refilled in place; other readonly values are left as
                // they are.
                if (!field.IsInitOnly) field.SetValue(null, Copy(value));
                else if (field.GetValue(null) is IList now && value is IList was)
                {
                    // A read-only collection keeps its object; its entries go back.
                    if (now is Array a) Array.Copy((Array)was, a, a.Length);
                    else { now.Clear(); foreach (object o in was) now.Add(o); }
                }
            }
        }

        static object Copy(object v)
        {
            switch (v)
            {
                case null: return null;
                case string _: return v;
                // Copies are shallow: a cloned array or rebuilt collection shares its element
                // objects with the original.
                case Array a: return a.Clone();
                // Generic lists and dictionaries are rebuilt as new instances of the same type
                // through their parameterless constructor, so only the entries carry over, not
                // settings such as a comparer.
                case IList list when v.GetType().IsGenericType:
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (object o in list) nl.Add(o);
                    return nl;
                case IDictionary d when v.GetType().IsGenericType:
                    var nd = (IDictionary)Activator.CreateInstance(v.GetType());
                    foreach (DictionaryEntry e in d) nd[e.Key] = e.Value;
                    return nd;
                default:
                    // Value types, delegates and Unity objects are kept as the same reference
                    // rather than copied.
                    if (v.GetType().IsValueType || v is Delegate || v is UnityEngine.Object) return v;
                    // Any other object gets a shallow MemberwiseClone, so objects it points to are
                    // shared with the snapshot.
                    return typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(v, null);
            }
        }
    }
}
