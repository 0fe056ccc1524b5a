/*
 * Models a contact who owns bank accounts, and a collection of such contacts. ContactIdentity
 * keeps the whole SSN, while IContactIdentity exposes only IDLast4 and never the full value.
 * ContactIdentityCollection is an untyped list that accepts any IContactIdentity, including null
 * and duplicates, and enumerates them in insertion order.
 */
using System;
using System.Collections;
using Welririx.Core.Business;

namespace Welririx.Resources
{
    public interface IContactIdentity
    {
        int IdentityKey { get; set; }
        string LastName { get; }
        string FirstName { get; }
        string IDLast4 { get; }
    }

    public interface IContactIdentityCollection : IEnumerable
    {
        int Count { get; }
        void Add(IContactIdentity p_Identity);
    }

    /// <summary>
    /// A contact of the application, the owner of bank accounts; only the last four digits of its SSN
    /// are shown.
    /// </summary>
    public class ContactIdentity : BusinessComponent, IContactIdentity
    {
        protected override string TableName { get { return "ContactIdentity"; } }
        protected override string KeyName { get { return "IdentityKey"; } }

        public int IdentityKey { get; set; }
        public string LastName { get; set; }
        public string FirstName { get; set; }
        public string SSN { get; set; }

        public string IDLast4
        {
            get
            {
                // A null SSN counts as empty. Math.Max keeps the start index at 0 for short
                // values, so "12345" gives "2345", "12" gives "12" and an empty SSN gives "".
                string ssn = SSN ?? String.Empty;
                return ssn.Substring(Math.Max(0, ssn.Length - 4));
            }
        }
    }

    /// <summary>
    /// The contacts passed to the add applet.
    /// </summary>
    public class ContactIdentityCollection : IContactIdentityCollection
    {
        private readonly ArrayList m_Identities = new ArrayList();

        public int Count { get { return m_Identities.Count; } }

        public void Add(IContactIdentity p_Identity)
        {
            m_Identities.Add(p_Identity);
        }

        /// <summary>
        /// Enumerates as object, so foreach callers cast each item back to IContactIdentity.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return m_Identities.GetEnumerator();
        }
    }
}
