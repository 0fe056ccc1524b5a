<%@ Control Language="C#" Inherits="Welririx.Resources.BankingFieldsSwap" %>
<wx:GroupArea ID="gaBankingFields" runat="server" GroupingText="Bank Account">
    <wx:EditBox ID="ebRoutingNo" runat="server" Caption="Routing No" Bind="IdentityBanking.BankRoutingNumber" TextChangedRuleId="OnRoutingNoTextChanged" /><br />
    <wx:EditBox ID="ebBank" runat="server" Caption="Bank" Bind="IdentityBanking.Bank" /><br />
    <wx:EditBox ID="ebBranch" runat="server" Caption="Branch" Bind="IdentityBanking.BankBranch" /><br />
    <wx:EditBox ID="ebAccountName" runat="server" Caption="Account Name" Bind="IdentityBanking.BankAccountName" /><br />
    <wx:EditBox ID="ebAccountNo" runat="server" Caption="Account No" Bind="IdentityBanking.BankAccountNumber" /><br />
    <wx:DropDownBox ID="ddbAccountType" runat="server" Caption="Account Type" Bind="IdentityBanking.BankAccountType">
        <asp:ListItem>Checking</asp:ListItem>
        <asp:ListItem>Savings</asp:ListItem>
        <asp:ListItem>ManualCheck</asp:ListItem>
    </wx:DropDownBox><br />
    <wx:EditBox ID="ebMaximumAmount" runat="server" Caption="Maximum Amount" Bind="IdentityBanking.MaximumAmount" /><br />
    <wx:EditBox ID="edEffective" runat="server" Caption="Effective" Bind="IdentityBanking.EffectiveDate" /><br />
    <wx:EditBox ID="ebDDTransmitDate" runat="server" Caption="Transmit Date" Bind="IdentityBanking.DDTransmitDate" /><br />
    <wx:DropDownBox ID="ddbDDStatus" runat="server" Caption="Status" Bind="IdentityBanking.DDStatus">
        <asp:ListItem Value="" Text="" />
        <asp:ListItem>ACTIVE</asp:ListItem>
        <asp:ListItem>PRENOTE</asp:ListItem>
    </wx:DropDownBox><br />
    <wx:EditBox ID="ebDirectDebitExpireDate" runat="server" Caption="Expire Date" Bind="IdentityBanking.DirectDebitExpireDate" /><br />
    <wx:EditBox ID="ebExpireReason" runat="server" Caption="Expire Reason" Bind="IdentityBanking.ExpireReason" /><br />
    <wx:CheckBox ID="cbIncludeDonation" runat="server" Text="Include Donation" Bind="IdentityBanking.IncludeDonation" />
</wx:GroupArea>
