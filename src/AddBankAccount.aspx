<%@ Page Language="C#" Inherits="Welririx.Resources.AddBankAccount" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Bank Account</title></head>
<body>
    <form id="frmAddBankAccount" runat="server">
        <wx:UserControlContainer ID="uccMain" runat="server" />
        <wx:UserControlContainer ID="uccBankingFields" runat="server" />
        <wx:NavigationBar ID="navAddBankAccount" runat="server" SaveRuleId="OnClickSaveBankAccount" />
    </form>
</body>
</html>
