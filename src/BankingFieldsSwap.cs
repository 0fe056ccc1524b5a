/*
 * Code-behind exposing the banking entry fields that are swapped into uccBankingFields. The
 * applets reach several of them by id: ebRoutingNo gets a zero-padded routing number, ebAccountNo
 * may be masked, and ebDDTransmitDate and ddbDDStatus are hidden when adding and shown when
 * updating.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Welririx.Core;
using Welririx.UI;
using Welririx.UI.Web.Controls;


namespace Welririx.Resources
{
	 public class BankingFieldsSwap : UserControl
    {
        protected GroupArea gaBankingFields;
        protected EditBox ebRoutingNo;
        protected EditBox ebMaximumAmount;
        protected EditBox ebBank;
        protected EditBox ebBranch;
        protected EditBox ebAccountName;
        protected EditBox ebAccountNo;
        protected EditBox edEffective;
        protected EditBox ebDDTransmitDate;
        protected DropDownBox ddbAccountType;
        protected DropDownBox ddbDDStatus;
        protected EditBox ebDirectDebitExpireDate;
        protected EditBox ebExpireReason;
        protected CheckBox cbIncludeDonation;

        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
