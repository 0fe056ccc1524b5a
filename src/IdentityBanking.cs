/*
 * Represents a contact's bank account and its direct-debit details as one business component.
 * IdentityBanking owns one ContactIdentity for its whole life, and its IdentityKey property reads
 * and writes that contact's key instead of a field of its own. LoadByKey loads the banking record
 * first and then the contact, but only when the first load succeeds and finds data.
 * AddIdentityBankingInfo inserts through the inherited Insert. UpdateIdentityBankingInfo stamps
 * the PRENOTE status and then saves through Update.
 */
using System;
using Welririx.Billing;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Dataset;

namespace Welririx.Resources
{
    public interface IIdentityBanking
    {
        int IdentityBankingKey { get; set; }
        IContactIdentity Identity { get; }
        string BankRoutingNumber { get; set; }
        string Bank { get; set; }
        string BankBranch { get; set; }
        string BankAccountName { get; set; }
        string BankAccountNumber { get; set; }
        DirectDebitAcctType BankAccountType { get; set; }
        decimal MaximumAmount { get; set; }
        DateTime EffectiveDate { get; set; }
        DateTime DDTransmitDate { get; set; }
        string DDStatus { get; set; }
        DateTime DirectDebitExpireDate { get; set; }
        string ExpireReason { get; set; }
        bool IncludeDonation { get; set; }

        Result LoadByKey();
        Result Load(DBOperativeCollection p_Operatives);
        Result AddIdentityBankingInfo();
        Result Update();
        Result UpdateIdentityBankingInfo();
    }

    /// <summary>
    /// The bank account of a contact identity, with its direct-debit details.
    /// </summary>
    public class IdentityBanking : BusinessComponent, IIdentityBanking
    {
        private const string m_Status_Prenote = "PRENOTE";
        /// <summary>
        /// The field is readonly and created with the object, so Identity is never null and stays
        /// the same instance that LoadByKey loads into. Setting IdentityKey therefore changes
        /// Identity.IdentityKey as well.
        /// </summary>
        private readonly ContactIdentity m_Identity = new ContactIdentity();

        protected override string TableName { get { return "IdentityBanking"; } }
        protected override string KeyName { get { return "IdentityBankingKey"; } }

        public int IdentityBankingKey { get; set; }
        public IContactIdentity Identity { get { return m_Identity; } }
        /// <summary>
        /// The column that keeps the key of Identity.
        /// </summary>
        public int IdentityKey { get { return m_Identity.IdentityKey; } set { m_Identity.IdentityKey = value; } }
        /// <summary>
        /// The routing and account numbers start at NullDefault.StringDefault instead of null.
        /// Bank, BankBranch and the other plain strings start as null.
        /// </summary>
        public string BankRoutingNumber { get; set; } = NullDefault.StringDefault;
        public string Bank { get; set; }
        public string BankBranch { get; set; }
        public string BankAccountName { get; set; }
        public string BankAccountNumber { get; set; } = NullDefault.StringDefault;
        public DirectDebitAcctType BankAccountType { get; set; }
        public decimal MaximumAmount { get; set; }
        /// <summary>
        /// The dates start at NullDefault.DateDefault, the value the converters treat as an unset
        /// date.
        /// </summary>
        public DateTime EffectiveDate { get; set; } = NullDefault.DateDefault;
        public DateTime DDTransmitDate { get; set; } = NullDefault.DateDefault;
        public string DDStatus { get; set; }
        public DateTime DirectDebitExpireDate { get; set; } = NullDefault.DateDefault;
        public string ExpireReason { get; set; }
        public bool IncludeDonation { get; set; }

        /// <summary>
        /// Loads the record of IdentityBankingKey and its contact; NoDataFound when there is none.
        /// </summary>
        public Result LoadByKey()
        {
            // Both loads are combined into this one Result with +, so the caller receives a single
            // outcome for the banking record and its contact.
            Result Result = Result.Success;
            DBOperativeCollection operCol = new DBOperativeCollection();
            operCol.Add(new IDOperativeByCommonID("Resources", "IdentityBanking.IdentityBankingKey", ComparisonOperator.Equal, IdentityBankingKey));
            Result += Load(operCol);

            // The contact is queried only after a successful load that found a row. Otherwise the
            // returned Result is the banking load's alone, and Identity keeps whatever it held
            // before.
            if (Result.IsSuccess == true && Result.IsNoDataFound == false)
            {
                operCol = new DBOperativeCollection();
                // IdentityKey reads through to m_Identity, so the contact is looked up by the key
                // it holds after the banking load.
                operCol.Add(new IDOperativeByCommonID("Resources", "ContactIdentity.IdentityKey", ComparisonOperator.Equal, IdentityKey));
                Result += m_Identity.Load(operCol);
            }

            return Result;
        }

        /// <summary>
        /// Inserts the record for Identity.IdentityKey.
        /// </summary>
        public Result AddIdentityBankingInfo()
        {
            // Only the banking record is inserted; the contact in Identity is not written.
            return Insert();
        }

        /// <summary>
        /// Saves the record with the direct-debit status set to PRENOTE; it runs once the user accepted
        /// that changed details go through prenote.
        /// </summary>
        public Result UpdateIdentityBankingInfo()
        {
            // The status is set before Update, so the saved row carries PRENOTE. This object keeps
            // PRENOTE afterwards even if Update fails.
            DDStatus = m_Status_Prenote;
            return Update();
        }
    }
}
