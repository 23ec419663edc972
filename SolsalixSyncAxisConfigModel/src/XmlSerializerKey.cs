using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;

namespace Solsalix.SyncAxisConfig.Model
{
    /// <summary>Base class for all Keys that are used in the hash table dictionary.</summary>
    /// <remarks>All keys contain the serialized type.</remarks>
    public abstract class XmlSerializerKey
    {
        /// <summary>Defines the singleton type, which instanciates a new dictionary and provides
        /// method to obtain a serializer instance</summary>
        private static class XmlSerializerHashTable
        {
            private static Dictionary<object, XmlSerializer> dict;

            static XmlSerializerHashTable()
            {
                dict = new Dictionary<object, XmlSerializer>();
            }

            /// <summary>Returns the serializer instance with the given key. If there is no serializer
            /// defined, a new instance will be created.</summary>
            /// <param name="key">Specifies the serializer key.</param>
            /// <returns>Returns the serializer instance.</returns>
            public static XmlSerializer GetSerializer(XmlSerializerKey key)
            {
                // Locking the dictionary serialises lookup and creation, so two threads asking for
                // the same key get one shared serializer instead of each building their own.
                lock (dict)
                {
                    XmlSerializer serializer;
                    // The serializer is created only on the first request for an equal key; later
                    // requests reuse it, which relies on Equals and GetHashCode of the key classes
                    // agreeing.
                    if (!dict.TryGetValue(key, out serializer))
                        dict[key] = serializer = key.CreateSerializer();
                    return serializer;
                }
            }
        }

        /// <summary>Creates a new instance of this key and initializes the serialized type.</summary>
        /// <param name="serializedType">Specifies the type that will be serialized</param>
        protected XmlSerializerKey(Type serializedType)
        {
            this.serializedType = serializedType;
        }

        private readonly Type serializedType;

        /// <summary>Returns the serialized type.</summary>
        public Type SerializedType
        {
            get { return serializedType; }
        }

        /// <summary>Returns true if this instance equals the given instance, otherwise return false.</summary>
        /// <param name="obj">Specifies the object to compare</param>
        /// <returns>Returns true if this instance equals the given instance, otherwise return false.</returns>
        public override bool Equals(object obj)
        {
            // Two keys are equal only when their runtime classes match and they serialize the same
            // type; derived keys add their own parts on top of this.
            if (ReferenceEquals(this, obj)) return true;
            if (obj == null) return false;
            // Comparing GetType keeps keys of different subclasses apart even when they serialize
            // the same type, so each key class gets its own cached serializer.
            if (GetType() != obj.GetType()) return false;
            if (((XmlSerializerKey) obj).serializedType != serializedType) return false;
            return true;
        }

        /// <summary>Returns the hashcode of all constituting parts.</summary>
        /// <returns>Returns the hashcode of this instance.</returns>
        public override int GetHashCode()
        {
            int hash = 0;
            // A null serialized type hashes to 0 instead of throwing.
            if (serializedType != null) hash ^= serializedType.GetHashCode();
           
            return hash;
        }

        /// <summary>Returns the serialized type name.</summary>
        /// <returns>Returns the serialized type name.</returns>
        public override string ToString()
        {
            return string.Format(base.ToString() + ": for type: " + serializedType);
        }

        /// <summary>Creates a new serializer instance for this type. This method should only be called from the 
        /// <see cref="XmlSerializerHashTable"/>.</summary>
        /// <returns>Returns the new serializer instance.</returns>
        protected abstract XmlSerializer CreateSerializer();

        /// <summary>Returns a serializer instance for this instance from the internal hash table.</summary>
        /// <returns>Returns the serializer instance.</returns>
        public XmlSerializer GetSerializer()
        {
            return XmlSerializerHashTable.GetSerializer(this);
        }
    }

    /// <summary>Base class for all keys that are used with xml serializers that define extra types.</summary>
    /// <remarks>Beside of the serialized type, this key contains also the set of extra types.</remarks>
    public abstract class XmlserializerWithExtraTypesKey : XmlSerializerKey
    {
        /// <summary>
        /// A set comparer makes two keys with the same extra types equal regardless of the order
        /// the types were added in.
        /// </summary>
        private static readonly IEqualityComparer<HashSet<Type>> comparer;
        private readonly HashSet<Type> extraTypes = new HashSet<Type>();

        static XmlserializerWithExtraTypesKey()
        {
            comparer = HashSet<Type>.CreateSetComparer();
        }

        /// <summary>Creates a new instance of this key and initializes the serialized type and the extra types.</summary>
        /// <param name="serializedType">Specifies the type that will be serialized</param>
        /// <param name="extraTypes">Specifies the extra types.</param>
        protected XmlserializerWithExtraTypesKey(Type serializedType, IEnumerable<Type> extraTypes)
            : base(serializedType)
        {
            // A null sequence of extra types is treated like an empty one.
            if (extraTypes != null)
            {
                foreach (var type in extraTypes)
                {
                    this.extraTypes.Add(type);
                }
            }
        }

        /// <summary>Returns the extra types.</summary>
        public Type[] ExtraTypes
        {
            get { return extraTypes.ToArray(); }
        }

        /// <summary>Returns true if this instance equals the given instance, otherwise return false.</summary>
        /// <param name="obj">Specifies the object to compare</param>
        /// <returns>Returns true if this instance equals the given instance, otherwise return false.</returns>
        public override bool Equals(object obj)
        {
            // The base check has already confirmed obj is of the same runtime class, so the cast
            // below cannot fail.
            if (!base.Equals(obj)) return false;

            var other = (XmlserializerWithExtraTypesKey)obj;
            return comparer.Equals(extraTypes, other.extraTypes);
        }

        /// <summary>Returns the hashcode of all constituting parts.</summary>
        /// <returns>Returns the hashcode of this instance.</returns>
        public override int GetHashCode()
        {
            int hash = base.GetHashCode();
            // The set hash ignores order, matching the order-independent Equals above.
            if (extraTypes != null) hash ^= comparer.GetHashCode(extraTypes);
          
            return hash;
        }
    }

    /// <summary>Key for serializer instances that ignore default values of properties.</summary>
    public sealed class XmlSerializerIgnoringDefaultValuesKey : XmlserializerWithExtraTypesKey
    {
        /// <summary>
        /// The overrides are not part of Equals or GetHashCode; the cache relies on equal
        /// serialized and extra types always producing equal overrides, which holds because Create
        /// derives both from the same input.
        /// </summary>
        private readonly XmlAttributeOverrides overrides;

        private XmlSerializerIgnoringDefaultValuesKey(Type serializerType, IEnumerable<Type> ignoreDefaultTypes,
                                                      XmlAttributeOverrides overrides)
            : base(serializerType, ignoreDefaultTypes)
        {
            this.overrides = overrides;
        }

        /// <summary>Create key for the serializer for the given type, which ignores default 
        /// values of properties that contain an attribute of the type <see cref="System.ComponentModel.DefaultValueAttribute"/>.</summary>
        /// <param name="serializerType">Type that will be serialized by the serializer.</param>
        /// <param name="ignoreDefaultTypes">Types whose default values will be ignored.</param>
        /// <param name="recurse">If this flag is true, the type hierarchy will also be searched for default values.</param>
        /// <returns>Return the serializer key the given type.</returns>
        public static XmlSerializerIgnoringDefaultValuesKey Create(Type serializerType, IEnumerable<Type> ignoreDefaultTypes, bool recurse)
        {
            XmlAttributeOverrides overrides;
            Type[] typesWithOverrides;
            // Only the types that actually received an override become the extra types of the key,
            // so the cache is keyed by what changes the serializer's output.
            CreateOverrideAttributes(ignoreDefaultTypes, recurse, out overrides, out typesWithOverrides);
            return new XmlSerializerIgnoringDefaultValuesKey(serializerType, typesWithOverrides, overrides);
        }

        protected override XmlSerializer CreateSerializer()
        {
            var extraTypes = ExtraTypes;
            // Without any overridden type the plain serializer is enough; the overrides would be
            // empty anyway.
            if (extraTypes == null || extraTypes.Length < 1) return new XmlSerializer(SerializedType);
            return new XmlSerializer(SerializedType, overrides);
        }

        private static void CreateOverrideAttributes(IEnumerable<Type> types, bool recurse, out XmlAttributeOverrides overrides, out Type[] typesWithOverrides)
        {
            // Visited stops the base-type walk from processing a type twice when several input
            // types share ancestors.
            var visited = new HashSet<Type>();
            var withOverrides = new HashSet<Type>();
            overrides = new XmlAttributeOverrides();
            foreach (var type in types)
            {
                CreateOverrideAttributes(type, recurse, overrides, visited, withOverrides);
            }

            typesWithOverrides = withOverrides.ToArray();
        }

        private static void CreateOverrideAttributes(Type type, bool recurse, XmlAttributeOverrides overrides, HashSet<Type> visited,
            HashSet<Type> withOverrides)
        {
            // Object, primitives and string declare nothing to override, which also ends the walk
            // up the base-type chain.
            if (type == null || type == typeof (object) || type.IsPrimitive || type == typeof (string) ||
                visited.Contains(type)) return;

            // Setting XmlDefaultValue to null removes the default, so values equal to their
            // DefaultValue are no longer skipped during serialization and are written out.
            var attributesWithDefault = new XmlAttributes {XmlDefaultValue = null};
            // An override replaces all XML attributes of a member, so the attribute or text form
            // must be restated here or the member would be written as an element.
            var attributesWithDefaultAsAttribute = new XmlAttributes {XmlDefaultValue = null, XmlAttribute = new XmlAttributeAttribute()};
            var attributesWithDefaultAsText = new XmlAttributes {XmlDefaultValue = null, XmlText = new XmlTextAttribute()};

            foreach (var property in type.GetProperties(System.Reflection.BindingFlags.Instance |
                                                 System.Reflection.BindingFlags.Public |
                                                 System.Reflection.BindingFlags.DeclaredOnly))
            {
                // A member that already has an override keeps it; the first one registered wins.
                if (overrides[type, property.Name] != null) continue;
                if (property.GetCustomAttributes(typeof(XmlIgnoreAttribute), true).Any()) continue;

                // These two members are never serialized.
                if (property.Name == "_IsSelected" || property.Name == "_NodeId")
                {
                    withOverrides.Add(type);
                    overrides.Add(type, property.Name, new XmlAttributes { XmlIgnore = true});
                    continue;
                }

                if (!property.GetCustomAttributes(typeof (System.ComponentModel.DefaultValueAttribute), true).Any()) continue;
                var isAttribute = property.GetCustomAttribute<XmlAttributeAttribute>(true) != null;
                var isText = property.GetCustomAttribute<XmlTextAttribute>(true) != null;
                withOverrides.Add(type);
                overrides.Add(type, property.Name, isText ? attributesWithDefaultAsText : isAttribute ? attributesWithDefaultAsAttribute : attributesWithDefault);
            }

            // Public fields with a DefaultValue keep the attribute, text or element form they were
            // declared with, as the properties above.
            foreach (var field in type.GetFields(System.Reflection.BindingFlags.Instance |
                                                 System.Reflection.BindingFlags.Public |
                                                 System.Reflection.BindingFlags.DeclaredOnly))
            {
                if (overrides[type, field.Name] != null) continue;
                if (!field.GetCustomAttributes(typeof (System.ComponentModel.DefaultValueAttribute), true).Any()) continue;
                var isAttribute = field.GetCustomAttribute<XmlAttributeAttribute>(true) != null;
                var isText = field.GetCustomAttribute<XmlTextAttribute>(true) != null;
                withOverrides.Add(type);
                overrides.Add(type, field.Name, isText ? attributesWithDefaultAsText : isAttribute ? attributesWithDefaultAsAttribute : attributesWithDefault);
            }

            visited.Add(type);


            if (recurse)
            {
                var baseType = type.BaseType;
                // DeclaredOnly limits each pass to one class, so inherited members are reached by
                // repeating the pass on the base type.
                if (baseType != type) CreateOverrideAttributes(baseType, recurse, overrides, visited, withOverrides);
            }
        }
    }
}
