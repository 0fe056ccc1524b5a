/*
 * Code-behind exposing the gaMain group area, which both bank account applets fill with identity
 * controls after swapping this control in.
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
	 public class AccountContacts : UserControl
    {
        protected GroupArea gaMain;
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
