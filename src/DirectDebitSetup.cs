/*
 * Defines the account types a direct debit can use and the direct-debit setup record.
 * DirectDebitSetup declares no Load of its own, so the Load required by IDirectDebitSetup comes
 * from BusinessComponent. Callers then read IsPrenote from the loaded record.
 */
using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.Billing
{
    public enum DirectDebitAcctType
    {
        Checking,
        Savings,
        ManualCheck
    }

    public interface IDirectDebitSetup
    {
        bool IsPrenote { get; }
        Result Load(DBOperativeCollection p_Operatives);
    }

    /// <summary>
    /// The direct-debit setup; IsPrenote says whether changed bank details must go through prenote.
    /// </summary>
    public class DirectDebitSetup : BusinessComponent, IDirectDebitSetup
    {
        protected override string TableName { get { return "DirectDebitSetup"; } }
        protected override string KeyName { get { return "DirectDebitSetupKey"; } }

        public int DirectDebitSetupKey { get; set; }
        public bool IsPrenote { get; set; }
    }
}
