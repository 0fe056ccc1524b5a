/*
 * Drives the modal for adding a bank account to one of several contact identities. The caller
 * passes the chosen contacts to InitView, which copies them into the ContactIdentityCollection
 * component and opens the modal page; InitialLoad then renders one radio button per identity plus
 * the banking fields. Picking a radio button stores that identity's key on the IdentityBanking
 * component, typing a routing number fills in the bank and branch names, and saving adds the
 * banking record and closes the modal with "Refresh". Both components are shared through CompList
 * under the ids registered in SetDefaultValues.
 */
using System;
using System.Collections;
using System.Resources;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.IntegratedBusinessObjects.Business;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web;
using Welririx.Core;
using Welririx.UI.Web.Events;
using Welririx.Billing;
using Welririx.Dataset;
using Welririx.Core.Framework.Exceptions;

namespace Welririx.Resources
{
    public class AddBankAccountApplet : Welririx.UI.Web.ChildVisualApplet
    {
        private const int m_Width = 330;
        private const string m_MainGroupArea = "gaMain";
        /// <summary>
        /// Resource id of the localized message shown when the user saves with no identity chosen.
        /// </summary>
        private const string m_Msg_SelectIdentity = "SelectIdentity";
        private const string m_Page_AddBankAccount = "AddBankAccount.aspx";
        /// <summary>
        /// Each moniker names the component type CompList creates, and each CompId is the id it is
        /// later fetched by with GetByID, so every pair must stay in step with those lookups.
        /// </summary>
        private const string m_Moniker_ContactIdentityCollection = "Welririx.Resources.ContactIdentityCollection";
        private const string m_CompId_ContactIdentityCollection = "ContactIdentityCollectionCollection";
        private const string m_Moniker_IdentityBankingCollection = "Welririx.Resources.IdentityBankingCollection";
        private const string m_Moniker_IdentityBanking = "Welririx.Resources.IdentityBanking";
        private const string m_CompId_IdentityBanking = "IdentityBanking";
        /// <summary>
        /// Access right checked in InitView; a user without it gets an error box instead of the
        /// modal.
        /// </summary>
        private const int ACCESSID_ADDBANK = 35582;

        /// <summary>
        /// Full URL of the modal page, built from PagePath; a PagePath of "/Resources" gives
        /// "/Resources/AddBankAccount.aspx".
        /// </summary>
        protected override string PageUrl
        {
            get
            {
                return this.PagePath + "/" + m_Page_AddBankAccount;
            }
        }

        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();
        }


        public AddBankAccountApplet()
        {
        }

        /// <summary>
        /// Registers the contact identity collection and the IdentityBanking component only when
        /// the base defaults succeed, so a base failure leaves nothing for the later GetByID
        /// lookups to find, and those methods then report a missing component.
        /// </summary>
        protected override Result SetDefaultValues()
        {
            Result Result = Result.Success;
            
            Result += base.SetDefaultValues();
            if (Result.IsSuccess == true)
            {
                base.CompList.Add(m_Moniker_ContactIdentityCollection, m_CompId_ContactIdentityCollection);
                base.CompList.Add(m_Moniker_IdentityBanking, m_CompId_IdentityBanking);
            }

            return Result;
        }

        /// <summary>
        /// Entry point called with the selected contacts. p_obj must be an ArrayList whose items
        /// are IContactIdentity, since each item is cast on the way in. A null p_obj returns
        /// success without opening anything.
        /// </summary>
        public override Result InitView(object p_obj)
        {
            Result Result = Result.Success;

            if (base.CurrentUser.HasAccess(ACCESSID_ADDBANK) == true)
            {
                if (p_obj != null)
                {
                    ArrayList SelectedContacts = (ArrayList)p_obj;

                    IContactIdentityCollection ContactIDCollection = (IContactIdentityCollection)base.CompList.GetByID(m_CompId_ContactIdentityCollection);
                    if (ContactIDCollection != null)
                    {
                        try
                        {
                            // If any cast or Add throws, the result becomes an error and the modal
                            // is not opened; identities added before the failure stay in the
                            // collection.
                            for (int i = 0; i < SelectedContacts.Count; ++i)
                            {
                                ContactIDCollection.Add((IContactIdentity)SelectedContacts[i]);
                            }
                        }
                        catch (Exception ex)
                        {
                            Result = new Result(this, ErrorCodes.FAILEDOperation, ResultSeverity.Error, ex.Message + " Error in InitView()"); 
                        }
                    }

                    if (Result.IsSuccess == true)
                    {
                        // Reached only when every contact was added; opens the modal page with the
                        // sizes 635 and 400 and the caption "Add Bank Account".
                        Result += base.OpenModalWindow(this.PageUrl, 635, 400, "Add Bank Account");
                    }
                }
            }
            else
            {
                // Without the access right the user sees the localized error text, and the view is
                // closed with "Cancel" only if the message box opened successfully.
                string sMsg = ServerApplication.Strings.LoadLocalString("noAddBankAccountAccessRight", this);
                Result += base.OpenMessageBox(sMsg, Welririx.UI.Web.Controls.CmdShowMessageBox.MessageBoxType.Error);
                if (Result.IsSuccess == true)
                {
                    base.CloseModalView(true, new object[] { "Cancel" });
                }

            }

            return Result;

        }

        /// <summary>
        /// The page is rendered only after the base initial load succeeds.
        /// </summary>
        protected override Result InitialLoad()
        {
            Result Result = Result.Success;

            Result += base.InitialLoad();

            if (Result.IsSuccess == true)
            {
                Result += RenderAddBankAccountPage();
            }

            return Result;
        }


        /// <summary>
        /// Builds the identity chooser in order: it swaps AccountContacts.ascx into uccMain, finds
        /// that control's gaMain group area and adds the radio buttons, then swaps in the banking
        /// fields and hides the direct debit controls. An empty collection renders nothing and
        /// still returns success.
        /// </summary>
        private Result RenderAddBankAccountPage()
        {
            Result Result = Result.Success;
          
            IContactIdentityCollection contactIDCollection = (IContactIdentityCollection)base.CompList.GetByID(m_CompId_ContactIdentityCollection);
            if (contactIDCollection != null)
            {
                if (Result.IsSuccess == true)
                {
                    if (contactIDCollection.Count > 0)
                    {
                        if (Result.IsSuccess == true)
                        {
                            Result += this.SwapView("uccMain", this.PagePath + "/AccountContacts.ascx");
                        }
                        if (Result.IsSuccess == true)
                        {
                            System.Web.UI.Control control = this.FindControl(this.GetDecoratedName(m_MainGroupArea));
                            if (control is GroupArea)
                            {
                                DynamicGUI dynamicGUI = new DynamicGUI(control);
                                if (dynamicGUI != null)
                                {
                                    try
                                    {
                                        // Adds one radio button per identity. Its id carries the
                                        // IdentityKey, so key 42 gives "rdIdentity_42", which
                                        // OnSelectIdRadioButton parses back. SelectRuleId names
                                        // that handler, so renaming either one breaks selection.
                                        foreach (IContactIdentity identity in contactIDCollection)
                                        {
                                             dynamicGUI.SetParent(m_MainGroupArea);
                                             
                                             RadioButton radioButton = new RadioButton();
                                             radioButton.ID = "rdIdentity_" + identity.IdentityKey.ToString();
                                             // LastFirstSSNLastFour is a localized format filled
                                             // with the last name, first name and IDLast4, in that
                                             // order.
                                             radioButton.Text =  ServerApplication.Strings.LoadLocalString("LastFirstSSNLastFour", this, new string[] { identity.LastName, 
                                                        identity.FirstName, identity.IDLast4 });
                                             radioButton.SelectRuleId = "OnSelectIdRadioButton";
                                             radioButton.ToolTip = "Identity of the account. Last name, First name, last 4 numbers of SSN";
                                             // A failure while adding a radio button is kept in
                                             // the result, but the loop still adds the remaining
                                             // buttons; the swap and the control hiding below are
                                             // then skipped.
                                             Result += dynamicGUI.AddRadioButton(radioButton);                                              
                                        }


                                        if (Result.IsSuccess == true)
                                        {
                                            Result += this.SwapView("uccBankingFields", this.PagePath + "/BankingFieldsSwap.ascx");
                                        }

                                        if (Result.IsSuccess == true)
                                        {
                                            Result += SetControlsOnLoad();
                                        }

                                    }
                                    catch (Exception e)
                                    {
                                        // Any exception while building the controls replaces the
                                        // accumulated result with a single error.
                                        Result = new Result(this, ErrorCodes.FAILEDOperation, ResultSeverity.Error, e.Message + " Error in RenderAddBankAccountPage()");
                                    }
                                }
                                else
                                {
                                    Result = new Result(this, ErrorCodes.FAILEDOperation, ResultSeverity.Error, "Dynamic GUI object is missing in RenderAddBankAccountPage().");
                                }
                            }
                            else
                            {
                                Result = new Result(this, ErrorCodes.ControlNotFound, ResultSeverity.Error, "gaMain Group Area Control is missing in RenderAddBankAccountPage().");
                            }
                        }
                    }
                }
            }        
            else
            {
                Result = new Result(this, ErrorCodes.ComponentIsNullFromCompList, ResultSeverity.Error, "ContactIdentityCollection Component is missing in RenderAddBankAccountPage().");
            }

            return Result;
            
        }


        /// <summary>
        /// Shows a localized message by id. Nothing is shown when Strings is null, when the load
        /// fails or when the text is empty. The method returns the result of loading the string,
        /// not the result of the message box.
        /// </summary>
        private Result DisplayMessage(string sMsgID)
        {
            Result hr = Result.Success;
            string sMessage = null;

            if (ServerApplication.Strings != null)
            {
                hr = ServerApplication.Strings.LoadLocalString(ref sMessage, this, sMsgID);
            }
            if (hr.IsSuccess && sMessage != null && sMessage.Length > 0)
            {
                base.OpenMessageBox(sMessage);
            }

            return hr;
        }

        /// <summary>
        /// Hides the transmit date and direct debit status fields, which the update applet shows
        /// instead. Hiding the status field is skipped if hiding the transmit date fails.
        /// </summary>
        private Result SetControlsOnLoad()
        {
            Result Result = Result.Success;

            if(Result.IsSuccess == true)
            {
                Result += base.ShowControl("ebDDTransmitDate", false);
            }

            if(Result.IsSuccess == true)
            {
                Result += base.ShowControl("ddbDDStatus", false);
            }

            return Result;
        }


        /// <summary>
        /// Handler named by each radio button's SelectRuleId. It takes the text after the
        /// "rdIdentity_" prefix in the event source id and stores it as the chosen identity key.
        /// IndexOf lets the prefix sit after other text in SourceID, so a SourceID ending in
        /// "rdIdentity_42" sets the key to 42.
        /// </summary>
        public Result OnSelectIdRadioButton()
        {
            Result Result = Result.Success;

            IIdentityBanking identityBanking = (IIdentityBanking)base.CompList.GetByID(m_CompId_IdentityBanking);
            
            if (identityBanking != null)
            {                
                string sPrefix = "rdIdentity_";
                string idKey = this.VContext.SourceID;
                int i = idKey.IndexOf(sPrefix);
                idKey = idKey.Substring(i + sPrefix.Length);
               
                identityBanking.Identity.IdentityKey = Converter.CastToInt(idKey);
            }
            else
            {
                Result = new Result(this, ErrorCodes.ComponentIsNullFromCompList, ResultSeverity.Error, "IdentityBanking Component is missing in OnClickSaveBankAccount().");
            }

            return Result;
        }

        /// <summary>
        /// Does nothing and returns success when page validation fails. With an identity chosen, it
        /// adds the banking record and, only if that succeeds, closes the modal with "Refresh" so
        /// the caller can reload.
        /// </summary>
        public Result OnClickSaveBankAccount()
        {
            Result Result = Result.Success;
            if (this.ValidatePageControls() == true)
            {
                IIdentityBanking identityBanking = (IIdentityBanking)base.CompList.GetByID(m_CompId_IdentityBanking);
                // A key of 0 means no identity chosen and makes the user pick one
                // before saving.
                if (identityBanking.Identity.IdentityKey > 0)
                {
                    if (identityBanking != null)
                    {
                        Result += identityBanking.AddIdentityBankingInfo();

                        if (Result.IsSuccess == true)
                        {
                            Result += base.CloseModalView(true, new Object[] { "Refresh" });
                        }
                    }
                    else
                    {
                        Result = new Result(this, ErrorCodes.ComponentIsNullFromCompList, ResultSeverity.Error, "IdentityBanking Component is missing in OnClickSaveBankAccount().");
                    }  
                }
                else
                {
                    Result += DisplayMessage(m_Msg_SelectIdentity);
                }
            }
            

            return Result;
        }

       

        /// <summary>
        /// Creates a new routing table collection and looks up the routing number currently on the
        /// IdentityBanking component. With a match, the bank and branch names are copied over. On
        /// failure or when no data is found, both names are reset to NullDefault.StringDefault, and
        /// the result of the lookup is returned either way.
        /// </summary>
        public Result OnRoutingNoTextChanged()
        {
            Result Result = Result.Success;

            IIdentityBanking identityBanking = (IIdentityBanking)base.CompList.GetByID(m_CompId_IdentityBanking);
            IBankRoutingTableCollection bankRoutingTableColl = ServerApplication.NewComponent<IBankRoutingTableCollection>();
            if (identityBanking != null && bankRoutingTableColl != null)
            {
                Result += bankRoutingTableColl.GetBankInfo(identityBanking.BankRoutingNumber);
                // Update the GUI accordingly
                if (Result.IsSuccess == true && !(Result.IsNoDataFound)) 
                {
                    // Only the first row is used, even when several rows match.
                    if (bankRoutingTableColl.Count > NullDefault.IntDefault)
                    {
                        IBankRoutingTable bankRoutingTable = (IBankRoutingTable)bankRoutingTableColl[0];
                        identityBanking.Bank = bankRoutingTable.BankName;
                        identityBanking.BankBranch = bankRoutingTable.BranchName;
                    }
                }
                else
                {
                    identityBanking.Bank = NullDefault.StringDefault;
                    identityBanking.BankBranch = NullDefault.StringDefault;
                }
            }
            else 
            {
                Result += new Result(this, ErrorCodes.ComponentIsNullFromCompList, ResultSeverity.Error, "IdentityBanking component is NULL in OnRoutingNoTextChanged");
            }  
            return Result;
        }

        ///<summary>
        ///the public constants of the applet
        ///</summary>
        public struct ErrorCodes
        {
            /// <summary>
            /// Codes passed to Result in this applet: 0 for a component missing from CompList, 1
            /// for a control not found, 2 for a null component and 3 for a failed operation.
            /// </summary>
            public const long FAILEDOperation = 3;
            public static long ComponentIsNullFromCompList = 0;
            public static long ControlNotFound = 1;
            public static long ComponentIsNull = 2;           
        }

    }
}
