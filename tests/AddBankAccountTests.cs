/*
 * Drives the add-bank-account dialog of the running server through HTTP form posts, then checks
 * the returned HTML and the rows in the SQLite database. xUnit builds a new instance of the class
 * for each test, so the constructor seeds two contacts and one routing row under fresh random keys
 * every time. Open logs in as a given user and presses the example page's Add button with the
 * contact keys. AddAccount builds on Open: it picks a contact, looks up the routing number and
 * saves. UpdateBankAccountTests also calls AddAccount to create an account.
 */
using System;
using Xunit;

namespace BankAccount.Tests
{
    [Collection("server")]
    public class AddBankAccountTests
    {
        private readonly Server m_Server;
        private readonly int m_Anna, m_Bob;
        private readonly string m_Routing;

        public AddBankAccountTests(Server p_Server)
        {
            m_Server = p_Server;
            m_Anna = p_Server.NewKey();
            m_Bob = p_Server.NewKey();
            // The routing number is the first contact's key written as text, so it is as distinct
            // per test as that key, and the seeded BankRoutingTable row matches it.
            m_Routing = m_Anna.ToString();
            p_Server.Sql("INSERT INTO ContactIdentity (IdentityKey, LastName, FirstName, SSN) VALUES (@p0, 'Smith', 'Anna', '123456789'), (@p1, 'Jones', 'Bob', '987654321')", m_Anna, m_Bob);
            p_Server.Sql("INSERT INTO BankRoutingTable (RoutingNumber, BankName, BranchName) VALUES (@p0, 'First Bank', 'Main Street')", m_Routing);
        }

        /// <summary>Opens the Add dialog from the example page for the contacts.</summary>
        public static Browser Open(Server p_Server, string p_User, params int[] p_Contacts)
        {
            Browser browser = new Browser();
            browser.Get("Default.aspx");
            // The contact keys travel as one comma-separated string, such as
            // "123456789,987654321". Naming btnAdd with its caption makes the post look like a
            // click on that submit button.
            browser.Post("tbUser", p_User, "tbContactKeys", string.Join(",", p_Contacts), "btnAdd", "Add Bank Account");
            return browser;
        }

        /// <summary>Chooses the contact, types the routing number, fills the account and saves.</summary>
        public static Browser AddAccount(Server p_Server, int p_Contact, string p_Routing, params int[] p_Contacts)
        {
            Browser browser = Open(p_Server, "admin", p_Contacts);
            // Posts the radio group AccountContacts$gaMain with this contact's radio value, as a
            // click on that radio would.
            browser.Fire("AccountContacts$rdIdentity_" + p_Contact, "AccountContacts$gaMain", "rdIdentity_" + p_Contact);
            // The routing number's change postback is what fills bank and branch, which the next
            // two asserts check before saving.
            browser.Fire("BankingFieldsSwap$ebRoutingNo", "BankingFieldsSwap$ebRoutingNo", p_Routing);
            Assert.Contains("value=\"First Bank\"", browser.Field("ebBank"));
            Assert.Contains("value=\"Main Street\"", browser.Field("ebBranch"));
            // Firing navAddBankAccount makes Browser.Fire send "Save" as the event argument.
            browser.Fire("navAddBankAccount", "BankingFieldsSwap$ebAccountNo", "123456789", "BankingFieldsSwap$ddbAccountType", "Savings");
            return browser;
        }

        [Fact]
        public void OpenShowsOneRadioButtonPerContactAndHidesTheDirectDebitFields()
        {
            Browser browser = Open(m_Server, "admin", m_Anna, m_Bob);

            Assert.Equal("AddBankAccount.aspx", browser.Page);
            Assert.Contains(">Smith, Anna - SSN ***-**-6789</label>", browser.Html);
            Assert.Contains(">Jones, Bob - SSN ***-**-4321</label>", browser.Html);
            // Splitting on the radio markup gives one more piece than there are matches, so two
            // radios give three pieces, and subtracting one compares against 2.
            Assert.Equal(2, browser.Html.Split(new[] { "type=\"radio\"" }, StringSplitOptions.None).Length - 1);
            Assert.NotEmpty(browser.Field("ebRoutingNo"));
            // Direct-debit fields are expected only in update mode; the update tests check that
            // ebDDTransmitDate is present there.
            Assert.DoesNotContain("ebDDTransmitDate", browser.Html);
            Assert.DoesNotContain("ddbDDStatus", browser.Html);
        }

        [Fact]
        public void OpenWithoutTheAddRightShowsTheMessageAndClosesWithCancel()
        {
            Browser browser = Open(m_Server, "guest", m_Anna);

            Assert.Equal("Default.aspx", browser.Page);
            Assert.Contains("<span id=\"lblReturned\">Cancel</span>", browser.Html);
            Assert.Contains("You do not have the access right to add a bank account.", browser.Message);
        }

        [Fact]
        public void SaveInsertsTheAccountForTheChosenContactAndClosesWithRefresh()
        {
            Browser browser = AddAccount(m_Server, m_Bob, m_Routing, m_Anna, m_Bob);

            Assert.Equal("Default.aspx", browser.Page);
            Assert.Contains("<span id=\"lblReturned\">Refresh</span>", browser.Html);
            Assert.Equal("First Bank|123456789|Savings", m_Server.Sql("SELECT Bank || '|' || BankAccountNumber || '|' || BankAccountType FROM IdentityBanking WHERE IdentityKey = @p0", m_Bob));
            // ExecuteScalar returns SQLite's COUNT(*) as a 64-bit integer, so the expected value
            // is 0L; a plain 0 would not be equal to the boxed long.
            Assert.Equal(0L, m_Server.Sql("SELECT COUNT(*) FROM IdentityBanking WHERE IdentityKey = @p0", m_Anna));
        }

        [Fact]
        public void SaveWithNoContactChosenAsksForOneAndInsertsNothing()
        {
            Browser browser = Open(m_Server, "admin", m_Anna, m_Bob);
            // No radio is checked, so Post sends no AccountContacts$gaMain value.
            browser.Fire("navAddBankAccount", "BankingFieldsSwap$ebAccountNo", "123456789");

            Assert.Equal("AddBankAccount.aspx", browser.Page);
            Assert.Contains("Select the identity that the bank account belongs to.", browser.Message);
            Assert.Equal(0L, m_Server.Sql("SELECT COUNT(*) FROM IdentityBanking WHERE IdentityKey IN (@p0, @p1)", m_Anna, m_Bob));
        }

        [Fact]
        public void AnUnknownRoutingNumberClearsBankAndBranch()
        {
            Browser browser = Open(m_Server, "admin", m_Anna);
            browser.Fire("BankingFieldsSwap$ebRoutingNo", "BankingFieldsSwap$ebRoutingNo", m_Routing);
            // A number with no matching routing row is expected to drop the value attribute that
            // the earlier valid lookup had set.
            browser.Fire("BankingFieldsSwap$ebRoutingNo", "BankingFieldsSwap$ebRoutingNo", "1");

            Assert.DoesNotContain("value=", browser.Field("ebBank"));
            Assert.DoesNotContain("value=", browser.Field("ebBranch"));
        }
    }
}
