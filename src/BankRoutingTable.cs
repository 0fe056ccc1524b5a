/*
 * Looks up the bank and branch that a routing number belongs to. GetBankInfo filters the
 * BankRoutingTable rows on RoutingNumber being equal to the given number. It then loads the
 * matches into the collection's own list through BusinessComponent.LoadList, and callers read them
 * back through Count and the indexer.
 */
using System;
using System.Collections.Generic;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Dataset;

namespace Welririx.IntegratedBusinessObjects.Business
{
    public interface IBankRoutingTable
    {
        string BankName { get; }
        string BranchName { get; }
    }

    public interface IBankRoutingTableCollection
    {
        int Count { get; }
        object this[int p_Index] { get; }
        Result GetBankInfo(string p_RoutingNumber);
    }

    /// <summary>
    /// A row of the bank routing table: the bank and branch of a routing number.
    /// </summary>
    public class BankRoutingTable : BusinessComponent, IBankRoutingTable
    {
        protected override string TableName { get { return "BankRoutingTable"; } }
        protected override string KeyName { get { return "RoutingNumber"; } }

        public string RoutingNumber { get; set; }
        public string BankName { get; set; }
        public string BranchName { get; set; }
    }

    public class BankRoutingTableCollection : IBankRoutingTableCollection
    {
        private readonly List<BankRoutingTable> m_Rows = new List<BankRoutingTable>();

        public int Count { get { return m_Rows.Count; } }
        /// <summary>
        /// Items come back as object, so callers cast them to BankRoutingTable or
        /// IBankRoutingTable. An index outside 0..Count-1 throws ArgumentOutOfRangeException from
        /// the List.
        /// </summary>
        public object this[int p_Index] { get { return m_Rows[p_Index]; } }

        /// <summary>
        /// Loads the rows of the routing number; none found gives NoDataFound.
        /// </summary>
        public Result GetBankInfo(string p_RoutingNumber)
        {
            DBOperativeCollection operCol = new DBOperativeCollection();
            operCol.Add(new IDOperativeByCommonID("Resources", "BankRoutingTable.RoutingNumber", ComparisonOperator.Equal, p_RoutingNumber));
            // The list is cleared before loading, so a lookup that fails or matches nothing leaves
            // Count at 0 rather than keeping the previous number's rows.
            m_Rows.Clear();
            return BusinessComponent.LoadList(operCol, m_Rows);
        }
    }
}
