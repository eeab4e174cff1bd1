/*
 * Marks a property for encryption with a chosen key set and a legacy flag, and looks up that
 * marker on a property through reflection.
 */
using System;
using System.Linq;
using System.Reflection;
using Workpapers.Next.Core.Enums;

namespace Workpapers.Next.Core.Attributes
{

    public enum EncryptionKeySetId { DefaultDev = 1, Config = 20, SecureData = 30 }

    [AttributeUsage(AttributeTargets.Property)]
    public class Encrypted : Attribute
    {
        public Encrypted(EncryptionKeySetId keySetId, bool legacy = false)
        {
            KeySetId = keySetId;
            Legacy = legacy;
        }

        /// <summary>
        /// Reads the property's own attributes with inherit false and returns the first whose
        /// runtime type is assignable from Encrypted. It returns null when the property has no
        /// attributes or none of them match.
        /// </summary>
        public static Encrypted GetEncryptedAttribute(PropertyInfo pi)
        {
            var attributes = pi.GetCustomAttributes(false);
            if (attributes.Any())
                return attributes.FirstOrDefault(x => x.GetType().IsAssignableFrom(typeof(Encrypted))) as Encrypted;
            return null;
        }

        public EncryptionKeySetId KeySetId { get; }
        public bool Legacy { get; }
    }
}
