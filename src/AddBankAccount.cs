/*
 * Page class for the add bank account form. It exposes the form, the navigation bar and the
 * uccMain and uccBankingFields containers, whose names match those the bank account applets pass
 * to SwapView; its load handler does nothing.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Welririx.Core;
using Welririx.UI;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web;

namespace Welririx.Resources
{
	/// <summary>
	/// Web form container for the Add Bank Account applet.
	/// </summary>
	public class AddBankAccount : Welririx.UI.Web.Controls.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm frmAddBankAccount;
        protected Welririx.UI.Web.Controls.NavigationBar navAddBankAccount;
        protected Welririx.UI.Web.Controls.UserControlContainer uccMain;
        protected Welririx.UI.Web.Controls.UserControlContainer uccBankingFields;
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
