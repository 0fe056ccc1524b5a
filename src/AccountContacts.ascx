<%@ Control Language="C#" Inherits="Welririx.Resources.AccountContacts" %>
<wx:GroupArea ID="gaMain" runat="server" GroupingText="Identity" />
