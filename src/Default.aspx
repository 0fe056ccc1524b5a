<%-- The example: does what the rest of the Welririx application would do for the bank account applets. --%>
<%@ Page Language="C#" %>
<%@ Import Namespace="Welririx.Core" %>
<%@ Import Namespace="Welririx.Core.Data" %>
<%@ Import Namespace="Welririx.Dataset" %>
<%@ Import Namespace="Welririx.Resources" %>
<%@ Import Namespace="Welririx.UI.Web" %>
<script runat="server">
    void OnAdd(object sender, EventArgs e)
    {
        ArrayList contacts = new ArrayList();
        foreach (string key in tbContactKeys.Text.Split(','))
        {
            ContactIdentity contact = new ContactIdentity();
            DBOperativeCollection operCol = new DBOperativeCollection();
            operCol.Add(new IDOperativeByCommonID("Resources", "ContactIdentity.IdentityKey", ComparisonOperator.Equal, Converter.CastToInt(key)));
            Result Result = contact.Load(operCol);
            if (Result.IsSuccess == true && Result.IsNoDataFound == false)
            {
                contacts.Add(contact);
            }
        }
        Show(ChildVisualApplet.Create<AddBankAccountApplet>(tbUser.Text).InitView(contacts));
    }

    void OnUpdate(object sender, EventArgs e)
    {
        Show(ChildVisualApplet.Create<UpdateBankAccountApplet>(tbUser.Text).InitView(Converter.CastToInt(tbBankingKey.Text)));
    }

    void Show(Result p_Result)
    {
        lblMessage.Text = p_Result.Message;
    }

    void Page_PreRender(object sender, EventArgs e)
    {
        // A dialog closed during this request hands its values to the page the browser is sent to.
        if (Response.RedirectLocation != null)
        {
            return;
        }
        object[] returned = Session[ChildVisualApplet.ReturnedKey] as object[];
        MessageBox box = Session[ChildVisualApplet.MessageKey] as MessageBox;
        if (returned != null)
        {
            lblReturned.Text = string.Join(", ", returned);
        }
        if (box != null)
        {
            lblMessage.Text = box.Text;
        }
        Session.Remove(ChildVisualApplet.ReturnedKey);
        Session.Remove(ChildVisualApplet.MessageKey);
    }
</script>
<!DOCTYPE html>
<html>
<head><title>Bank accounts</title></head>
<body>
    <form id="frmDefault" runat="server">
        User: <asp:TextBox ID="tbUser" runat="server" Text="admin" /><br />
        Contact keys (comma separated): <asp:TextBox ID="tbContactKeys" runat="server" />
        <asp:Button ID="btnAdd" runat="server" Text="Add Bank Account" OnClick="OnAdd" /><br />
        Bank account key: <asp:TextBox ID="tbBankingKey" runat="server" />
        <asp:Button ID="btnUpdate" runat="server" Text="Update Bank Account" OnClick="OnUpdate" /><br />
        Returned: <asp:Label ID="lblReturned" runat="server" /><br />
        Message: <asp:Label ID="lblMessage" runat="server" />
    </form>
</body>
</html>
