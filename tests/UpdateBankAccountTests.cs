/*
 * Drives update mode of the bank-account dialog for one stored IdentityBanking row. The
 * constructor seeds, under fresh random keys, a contact, a routing row and an ACTIVE checking
 * account that points at them. Open first writes the prenote flag on DirectDebitSetup row 1, then
 * logs in and presses Update with an account key. Stored reads a column expression of the seeded
 * row back. The prenote tests answer the dialog's message box through Browser.Answer and then
 * check what was saved.
 */
using System;
using Xunit;

namespace BankAccount.Tests
{
    [Collection("server")]
    public class UpdateBankAccountTests
    {
        private readonly Server m_Server;
        private readonly int m_Contact, m_Account;
        private readonly string m_Routing;

        public UpdateBankAccountTests(Server p_Server)
        {
            m_Server = p_Server;
            m_Contact = p_Server.NewKey();
            m_Account = p_Server.NewKey();
            m_Routing = m_Contact.ToString();
            p_Server.Sql("INSERT INTO ContactIdentity (IdentityKey, LastName, FirstName, SSN) VALUES (@p0, 'Brown', 'Carl', '111223333')", m_Contact);
            p_Server.Sql("INSERT INTO BankRoutingTable (RoutingNumber, BankName, BranchName) VALUES (@p0, 'First Bank', 'Main Street')", m_Routing);
            p_Server.Sql("INSERT INTO IdentityBanking (IdentityBankingKey, IdentityKey, BankRoutingNumber, Bank, BankAccountName, BankAccountNumber, BankAccountType, DDStatus) "
                + "VALUES (@p0, @p1, @p2, 'Old Bank', 'Carl Brown', '123456789', 'Checking', 'ACTIVE')", m_Account, m_Contact, m_Routing);
        }

        private Browser Open(string p_User, object p_Account, bool p_bPrenote)
        {
            // Row 1 is shared by every test, so each Open sets the flag instead of relying on what
            // an earlier test left there.
            m_Server.Sql("UPDATE DirectDebitSetup SET IsPrenote = @p0 WHERE DirectDebitSetupKey = 1", p_bPrenote ? 1 : 0);
            Browser browser = new Browser();
            browser.Get("Default.aspx");
            // p_Account is an object so that callers can pass an int key or the boxed result of a
            // query.
            browser.Post("tbUser", p_User, "tbBankingKey", p_Account.ToString(), "btnUpdate", "Update Bank Account");
            return browser;
        }

        private object Stored(string p_Column)
        {
            // p_Column is inserted into the SQL as written, so expressions such as concatenations
            // work.
            return m_Server.Sql("SELECT " + p_Column + " FROM IdentityBanking WHERE IdentityBankingKey = @p0", m_Account);
        }

        [Fact]
        public void OpenShowsTheStoredAccountWithTheNumberMaskedForAUserWithoutTheViewRight()
        {
            // A four-digit routing number is expected to show padded to nine digits: "4321"
            // becomes "000004321".
            m_Server.Sql("UPDATE IdentityBanking SET BankRoutingNumber = '4321' WHERE IdentityBankingKey = @p0", m_Account);
            // "clerk" is expected to see the account number masked to its last four digits and the
            // field disabled, so Post would not send it.
            Browser browser = Open("clerk", m_Account, true);

            Assert.Equal("AddBankAccount.aspx", browser.Page);
            Assert.Contains(">Brown, Carl - SSN ***-**-3333</span>", browser.Html);
            Assert.Contains("value=\"000004321\"", browser.Field("ebRoutingNo"));
            Assert.Contains("value=\"Carl Brown\"", browser.Field("ebAccountName"));
            Assert.Contains("value=\"********6789\"", browser.Field("ebAccountNo"));
            Assert.Contains("disabled", browser.Field("ebAccountNo"));
            Assert.NotEmpty(browser.Field("ebDDTransmitDate"));
            Assert.Contains("<option selected=\"selected\" value=\"ACTIVE\">", browser.Html);
        }

        [Fact]
        public void OpenFailsForAnUnknownKeyAndWithoutTheUpdateRight()
        {
            // A new random key is not expected to match any stored account.
            Browser browser = Open("admin", m_Server.NewKey(), true);
            Assert.Contains("Invalid IdentityBankingKey", browser.Message);

            browser = Open("guest", m_Account, true);
            Assert.Equal("Default.aspx", browser.Page);
            Assert.Contains("You do not have the access right to update a bank account.", browser.Message);
        }

        [Fact]
        public void AnAccountAddedThroughTheAddDialogSavesUnchangedAndClosesWithRefresh()
        {
            AddBankAccountTests.AddAccount(m_Server, m_Contact, m_Routing, m_Contact);
            // The seeded row is Checking, so the newest Savings row for this contact is the one
            // AddAccount created.
            object added = m_Server.Sql("SELECT MAX(IdentityBankingKey) FROM IdentityBanking WHERE IdentityKey = @p0 AND BankAccountType = 'Savings'", m_Contact);
            Browser browser = Open("admin", added, true);
            Assert.Contains("value=\"123456789\"", browser.Field("ebAccountNo"));
            // Only the expire reason changes; the account number goes back as it was loaded.
            browser.Fire("navAddBankAccount", "BankingFieldsSwap$ebExpireReason", "Closed");

            Assert.Contains("<span id=\"lblReturned\">Refresh</span>", browser.Html);
            Assert.Equal("Closed", m_Server.Sql("SELECT ExpireReason FROM IdentityBanking WHERE IdentityBankingKey = @p0", added));
        }

        [Fact]
        public void ChangedDetailsUnderPrenoteAreSavedAsPrenoteOnlyWhenTheUserSaysYes()
        {
            Browser browser = Open("admin", m_Account, true);
            browser.Fire("navAddBankAccount", "BankingFieldsSwap$ebAccountNo", "555554444");
            Assert.Contains("must be prenoted", browser.Message);
            // Answering No must leave the stored number unchanged.
            browser.Answer("No");
            Assert.Equal("123456789", Stored("BankAccountNumber"));

            // The dialog is still open after No, so Save is fired again before answering Yes.
            browser.Fire("navAddBankAccount", "BankingFieldsSwap$ebAccountNo", "555554444");
            browser.Answer("Yes");
            Assert.Contains("<span id=\"lblReturned\">Refresh</span>", browser.Html);
            Assert.Equal("555554444|PRENOTE", Stored("BankAccountNumber || '|' || DDStatus"));
        }

        [Fact]
        public void PrenoteStatusIsRefusedWhenTheSetupDoesNotSupportIt()
        {
            Browser browser = Open("admin", m_Account, false);
            browser.Fire("navAddBankAccount", "BankingFieldsSwap$ddbDDStatus", "PRENOTE", "BankingFieldsSwap$ebExpireReason", "Closed");

            Assert.Contains("does not support prenoting", browser.Message);
            browser.Answer("OK");
            // ExpireReason stays null after the refusal, IFNULL turns it into an empty string, and
            // so the expected value is "ACTIVE|".
            Assert.Equal("ACTIVE|", Stored("DDStatus || '|' || IFNULL(ExpireReason, '')"));
        }

        [Fact]
        public void TheRoutingNumberFillsBankAndBranch()
        {
            Browser browser = Open("admin", m_Account, true);
            browser.Fire("BankingFieldsSwap$ebRoutingNo", "BankingFieldsSwap$ebRoutingNo", m_Routing);

            Assert.Contains("value=\"First Bank\"", browser.Field("ebBank"));
            Assert.Contains("value=\"Main Street\"", browser.Field("ebBranch"));
        }
    }
}
