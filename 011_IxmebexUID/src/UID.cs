/*
 * Holds two small holders for UIDs, an ordered pair and a UID with a display name, whose equality
 * and hashing are built on BaseUID's own, plus a two-member UIDType enum.
 */
using System;
using System.Xml.Serialization;
using System.Security.Cryptography;

namespace Ixmebex.UID
{
    public class UIDPair
    {
        private BaseUID m_uid1;
        private BaseUID m_uid2;

        public UIDPair()
        {
        }

        public UIDPair(BaseUID uid1, BaseUID uid2)
        {
            m_uid1 = uid1;
            m_uid2 = uid2;
        }

        public BaseUID UID1
        {
            get { return m_uid1; }
            set { m_uid1 = value; }
        }

        public BaseUID UID2
        {
            get { return m_uid2; }
            set { m_uid2 = value; }
        }

        /// <summary>
        /// A null left side is equal only to a null right side; otherwise Equals decides.
        /// </summary>
        public static bool operator ==(UIDPair A, UIDPair B)
        {
            if ((object)A != null)  // is A null?
            {
                return A.Equals(B);
            }
            // Part A is null
            return ((object)B == null);
        }

        public static bool operator !=(UIDPair A, UIDPair B)
        {
            return !(A == B);
        }

        /// <summary>
        /// Pairs are ordered: (a, b) equals (c, d) only when a == c and b == d. The null test goes
        /// through operator ==, whose null left side makes it return whether pair is null, so a
        /// null or non-pair argument gives false.
        /// </summary>
        public override bool Equals(Object o)
        {
            UIDPair pair = o as UIDPair;

            if ((UIDPair)null == pair)
            {
                return false;
            }

            return (m_uid1 == pair.UID1) && (m_uid2 == pair.UID2);
        }

        /// <summary>
        /// A null UID hashes as 1, so two nulls give 1 ^ 1 = 0; XOR also gives (a, b) and (b, a)
        /// the same hash, and Equals still tells them apart.
        /// </summary>
        public override int GetHashCode()
        {
            int hash1 = 1;
            if (m_uid1 != null)
            {
                hash1 = m_uid1.GetHashCode();
            }
            int hash2 = 1;
            if (m_uid2 != null)
            {
                hash2 = m_uid2.GetHashCode();
            }

            return hash1 ^ hash2;
        }
    }

    [Serializable]
    public class UIDStringAssociation
    {
        private BaseUID m_UID;
        private string m_Name = "";

        public UIDStringAssociation(BaseUID UID, string sName)
        {
            m_UID = UID;
            m_Name = sName;
        }

        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        public override string ToString()
        {
            return m_Name;
        }

        /// <summary>
        /// A null name or UID adds 0 to the XOR, so a UID with a null name hashes the same as the
        /// UID alone.
        /// </summary>
        public override int GetHashCode()
        {
            int hash1 = 0;
            int hash2 = 0;

            if (m_Name != null)
            {
                hash2 = m_Name.GetHashCode();
            }
            if (m_UID != null)
            {
                hash1 = m_UID.GetHashCode();
            }

            return hash1 ^ hash2;
        }

        public BaseUID UID
        {
            get { return m_UID; }
        }

        /// <summary>
        /// The first test compares references, since the class defines no == operator; otherwise
        /// both UID and Name must match.
        /// </summary>
        public override bool Equals(Object obj)
        {
            if (this == obj) return true;
            if (obj == null) return false;

            if (obj is UIDStringAssociation)
            {
                UIDStringAssociation assoc = obj as UIDStringAssociation;
                return (this.UID == assoc.UID && this.Name == assoc.Name);
            }

            return false;
        }
    }

    public enum UIDType
    {
        New,
        Generate
    }
}
