/*
 * Drives the modal for editing an existing bank account record. InitView loads the IdentityBanking
 * component by key, loads a direct debit setup and then opens the same AddBankAccount.aspx page.
 * InitialLoad shows the identity as a label, swaps in the banking fields, masks the account number
 * for users without the view right and shows the direct debit controls. Saving compares the edited
 * record with a freshly loaded copy: changed banking details under a prenote setup ask for
 * confirmation, which AnalyzeDelegate handles, while other cases update directly or report that
 * prenoting is not supported.
 */
using System;
using System.Resources;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.IntegratedBusinessObjects.Business;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web;
using Welririx.UI.Web.Events;
using Welririx.Billing;
using Welririx.Dataset;
using Welririx.Core.Framework.Exceptions;

namespace Welririx.Resources
{
    public class UpdateBankAccountApplet : Welririx.UI.Web.ChildVisualApplet
    {
        private const int m_Width = 330;
        private const string m_MainGroupArea = "gaMain";
        /// <summary>
        /// Points at the same page as the add applet; this applet renders different controls into
        /// it.
        /// </summary>
        private const string m_Page_UpdateBankAccount = "AddBankAccount.aspx";
        private const string m_Moniker_IdentityBanking = "Welririx.Resources.IdentityBanking";
        private const string m_CompId_IdentityBanking = "IdentityBanking";
        private const string m_Moniker_DDSetup = "Welririx.Billing.DirectDebitSetup";
        private const string m_CompId_DDSetup = "DDSetup";
        /// <summary>
        /// The first access right gates opening the modal, and the second decides whether the full
        /// account number may be seen and edited.
        /// </summary>
        private const int ACCESSID_UPDATEBANK = 35583;
        private const int ACCESSID_VIEWACCOUNTNUMBER = 35584;

        protected override string PageUrl
        {
            get
            {
                // Combines PagePath with the shared page name, the same URL the add applet builds.
                return this.PagePath + "/" + m_Page_UpdateBankAccount;
            }
        }

        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();
        }


        public UpdateBankAccountApplet()
        {
        }

        /// <summary>
        /// Registers IdentityBanking only when the base defaults succeed, but adds a
        /// DirectDebitSetup instance created here whenever creation returns one, whatever the base
        /// result was. InitView needs both and reports an error if either lookup finds nothing.
        /// </summary>
        protected override Result SetDefaultValues()
        {
            Result Result = Result.Success;
            
            Result += base.SetDefaultValues();
            if (Result.IsSuccess == true)
            {
                base.CompList.Add(m_Moniker_IdentityBanking, m_CompId_IdentityBanking);
            }

            IDirectDebitSetup ddSetup = ServerApplication.NewComponent<IDirectDebitSetup>();
            if (ddSetup != null)
            {
                base.CompList.Add(ddSetup, m_CompId_DDSetup);
            }
            

            return Result;
        }

        /// <summary>
        /// Entry point taking the IdentityBanking key. A user without the update right gets an
        /// error box; unlike in the add applet, the view is not closed afterwards.
        /// </summary>
        public Result InitView(int nIdentityBankingKey)
        {
            Result Result = Result.Success;

            if (base.CurrentUser.HasAccess(ACCESSID_UPDATEBANK) == true)
            {
                // Keys of 0 or less are ignored without any message, and the modal does not open.
                if (nIdentityBankingKey > 0)
                {
                    IIdentityBanking identityBanking = (IIdentityBanking)base.CompList.GetByID(m_CompId_IdentityBanking);
                    IDirectDebitSetup ddSetup = (IDirectDebitSetup)base.CompList.GetByID(m_CompId_DDSetup);
                    if (identityBanking != null && ddSetup != null)
                    {
                        // Setting the key first makes LoadByKey fetch that record into the shared
                        // component, which the render and save steps then read.
                        identityBanking.IdentityBankingKey = nIdentityBankingKey;
                        Result += identityBanking.LoadByKey();

                        DBOperativeCollection operCol = new DBOperativeCollection();
                        // The direct debit setup is loaded through an operative on
                        // DirectDebitSetup.DirectDebitSetupKey with the value 1 and
                        // ComparisonOperator.None.
                        operCol.Add(new IDOperativeByCommonID("Billing", "DirectDebitSetup.DirectDebitSetupKey", ComparisonOperator.None, 1));

                        Result += ddSetup.Load(operCol);


                        // The modal opens only if both loads succeeded and found data. A failure
                        // or empty result from either load replaces the result with the
                        // invalid-key error, even when the IdentityBanking record itself was
                        // found.
                        if (Result.IsSuccess == true && Result.IsNoDataFound == false)
                        {
                            Result += base.OpenModalWindow(this.PageUrl, 635, 400, "Update Bank Account");
                        }
                        else 
                        {
                            Result = new Result(this, ErrorCodes.FAILEDOperation, ResultSeverity.Error, "Invalid IdentityBankingKey passed in InitView()."); 
                        }

                    }
                    else
                    {
                        Result = new Result(this, ErrorCodes.ComponentIsNullFromCompList, ResultSeverity.Error, "IdentityBanking Component is missing in InitView().");
                    }
                }
            }
            else
            {
                string sMsg = ServerApplication.Strings.LoadLocalString("noUpdateBankAccountAccessRight", this);
                Result += base.OpenMessageBox(sMsg, Welririx.UI.Web.Controls.CmdShowMessageBox.MessageBoxType.Error);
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
                Result += RenderUpdateBankAccountPage();
            }

            return Result;
        }

        /// <summary>
        /// Shows the transmit date and direct debit status fields that the add applet hides;
        /// OnClickSaveBankAccount reads both fields.
        /// </summary>
        private Result SetControlsOnLoad()
        {
            Result Result = Result.Success;

            if (Result.IsSuccess == true)
            {
                Result += base.ShowControl("ebDDTransmitDate", true);
            }

            if (Result.IsSuccess == true)
            {
                Result += base.ShowControl("ddbDDStatus", true);
            }

            return Result;
        }

        /// <summary>
        /// Swaps AccountContacts.ascx into uccMain and puts a label with the identity's name in
        /// gaMain in place of the add applet's radio buttons. It then swaps in the banking fields,
        /// masks the account number and pads the routing number, and shows the direct debit
        /// controls.
        /// </summary>
        private Result RenderUpdateBankAccountPage()
        {
            Result Result = Result.Success;
            IIdentityBanking identityBanking = (IIdentityBanking)base.CompList.GetByID(m_CompId_IdentityBanking);
            if (identityBanking != null)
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
                            dynamicGUI.SetParent(m_MainGroupArea);

                            Label nameLabel = new Label();
                            nameLabel.ID = "lblName";
                            nameLabel.Text = ServerApplication.Strings.LoadLocalString("LastFirstSSNLastFour", this, new string[] { identityBanking.Identity.LastName, 
                                                        identityBanking.Identity.FirstName, identityBanking.Identity.IDLast4 });
                            // The label width comes from m_Width, which is 330 pixels.
                            nameLabel.Width = System.Web.UI.WebControls.Unit.Pixel(m_Width);
                            nameLabel.ToolTip = "Identity of the account. Last name, First name, last 4 numbers of SSN";
                            Result += dynamicGUI.AddLabel(nameLabel, DynamicGUI.ControlAlignment.Top, true);
                            if (Result.IsSuccess == true)
                            {
                                // The banking fields must be swapped in before ebAccountNo and
                                // ebRoutingNo can be found below.
                                Result += this.SwapView("uccBankingFields", this.PagePath + "/BankingFieldsSwap.ascx");
                            }

                            // Make the account number editbox read only only if the user doesn't
                            // have the appropriate access right
                            if (!(base.CurrentUser.HasAccess(ACCESSID_VIEWACCOUNTNUMBER)))
                            {
                                EditBox accntNoEbox = (EditBox)this.FindControl(GetDecoratedName("ebAccountNo"));
                                if (accntNoEbox != null)
                                {
                                    // Bind is cleared before the masked text is set and the box is
                                    // disabled. On save, any value containing "*" is ignored, so
                                    // the stored number is kept.
                                    accntNoEbox.Bind = NullDefault.StringDefault;
                                    // Keeps only the last four characters behind eight asterisks:
                                    // "123456789" becomes "********6789", "12" becomes
                                    // "********12" and an empty number becomes "********".
                                    string sAccountNo = "********" + identityBanking.BankAccountNumber.Substring(identityBanking.BankAccountNumber.Length >= 4 ? identityBanking.BankAccountNumber.Length-4 : 0, identityBanking.BankAccountNumber.Length >= 4 ? 4 : identityBanking.BankAccountNumber.Length);
                                    accntNoEbox.Text = sAccountNo;
                                    accntNoEbox.Enabled = false;
                                }
                            }
                            
                            // Only a routing number longer than one character after trimming is
                            // shown. It is left-padded with zeros to nine digits, so "1234567"
                            // becomes "001234567".
                            if (identityBanking.BankRoutingNumber.Trim().Length > 1)
                            {
                                // This lookup uses the plain id with the generic FindControl,
                                // while the account number lookup above uses the decorated name.
                                EditBox routingNo = base.FindControl<EditBox>("ebRoutingNo");
                                if(routingNo != null)
                                {
                                    routingNo.Text = identityBanking.BankRoutingNumber.PadLeft(9, '0');
                                }
                            }


                            if (Result.IsSuccess == true)
                            {
                                Result += SetControlsOnLoad();
                            }


                        }
                        else
                        {
                            Result = new Result(this, ErrorCodes.FAILEDOperation, ResultSeverity.Error, "Dynamic GUI object is missing in RenderUpdateBankAccountPage().");
                        }
                    }
                    else
                    {
                        Result = new Result(this, ErrorCodes.ControlNotFound, ResultSeverity.Error, "gaMain Group Area Control is missing in RenderUpdateBankAccountPage().");
                    }
                }
            }
            else
            {
                Result = new Result(this, ErrorCodes.ComponentIsNullFromCompList, ResultSeverity.Error, "IdentityBanking Component is missing in RenderUpdateBankAccountPage().");
            }

            return Result;
        }

        /// <summary>
        /// Shows a localized message by id only when the string loads and is not empty, and returns
        /// the result of loading the string.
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
        /// Saves the edits once page validation passes and an identity key is set. Failed
        /// validation returns success and leaves the modal open.
        /// </summary>
        public Result OnClickSaveBankAccount()
        {
             Result Result = Result.Success;
            if (this.ValidatePageControls() == true)
            {
                IIdentityBanking identityBanking = (IIdentityBanking)base.CompList.GetByID(m_CompId_IdentityBanking);
                if (identityBanking.Identity.IdentityKey > 0)
                {
                    if (identityBanking != null)
                    {
                        // An empty or masked value leaves the account number already on the
                        // component, so a user who cannot see the number keeps the stored one.
                        string bankAccountNumber = (string)this.GetControlValContaining("ebAccountNo");
                        if (bankAccountNumber != NullDefault.StringDefault && !bankAccountNumber.Contains("*"))
                        {
                            identityBanking.BankAccountNumber = bankAccountNumber;
                        }

                        // A second IdentityBanking instance is loaded by the same key to hold the
                        // stored values, so the edited component can be compared against them.
                        IIdentityBanking origIdentityBanking = (IIdentityBanking)ServerApplication.NewComponent(m_Moniker_IdentityBanking, null, this.CurrentUser);
                        if (origIdentityBanking != null)
                        {
                            DBOperativeCollection operCol = new DBOperativeCollection();
                            operCol.Add(new IDOperativeByCommonID("Resources", "IdentityBanking.IdentityBankingKey", ComparisonOperator.Equal, identityBanking.IdentityBankingKey));
                            Result += origIdentityBanking.Load(operCol);
                            if (Result.IsSuccess == true)
                            {
                                // The control value must be a DateTime or this cast throws.
                                DateTime ddTransmitDate = (DateTime)this.GetControlValContaining("ebDDTransmitDate");
                                string ddStatus = Converter.CastToString(this.GetControlValContaining("ddbDDStatus"));
                                IDirectDebitSetup ddSetup = (IDirectDebitSetup)base.CompList.GetByID(m_CompId_DDSetup);

                                //First, check to see if any changes were made to good information. If so and the boolean flag is true, pop a warning
                                //as to the new information will not be accepted due to prenote.
                                if ((origIdentityBanking.BankAccountType == DirectDebitAcctType.ManualCheck) || (origIdentityBanking.BankRoutingNumber.Trim().Length < 1)
                                    || (origIdentityBanking.BankAccountNumber != identityBanking.BankAccountNumber) || (origIdentityBanking.BankAccountType != identityBanking.BankAccountType)
                                    || (!origIdentityBanking.BankRoutingNumber.Trim().Equals(identityBanking.BankRoutingNumber.Trim())))
                                {
                                    // The details count as changed when the stored account is
                                    // ManualCheck, when the stored routing number is blank, or
                                    // when the account number, the account type or the trimmed
                                    // routing number differ. A stored routing number "123" against
                                    // an edited "123 " is not a change, but account numbers are
                                    // compared untrimmed. Under a prenote setup with a status
                                    // other than PRENOTE, in any letter case, the user must
                                    // confirm first.
                                    if (ddSetup.IsPrenote && ddStatus.ToUpper() != "PRENOTE")
                                    {
                                        string sMsg = ServerApplication.Strings.LoadLocalString("InformationChanged", this);
                                        if (sMsg != null)
                                        {
                                            // The result is replaced by the result of the message
                                            // box. Nothing is saved here; AnalyzeDelegate saves if
                                            // the answer is "Yes".
                                            Result =  base.OpenMessageBox(sMsg, Welririx.UI.Web.Controls.CmdShowMessageBox.MessageBoxType.YesNo, new EventDelegate(AnalyzeDelegate),
                                                        Welririx.UI.Web.Controls.CmdShowMessageBox.MessageBoxButton.OKCancel);
                                        }
                                    }
                                    else
                                    {
                                        // Either the setup is not prenote or the status is already
                                        // PRENOTE, so the changed record is saved with Update and
                                        // the modal closes with "Refresh".
                                        Result += identityBanking.Update();

                                        Result += base.CloseModalView(true, new object[] { "Refresh" });
                                    }
                                }
                                //Going from Account w/Routing Number and CheckingAccountType to just CheckingAccountType --- Prenote is not supported
                                else if (!ddSetup.IsPrenote && ddStatus.ToUpper() == "PRENOTE")
                                {
                                    // The details are unchanged but the status is PRENOTE on a
                                    // setup that is not prenote, so an error box is shown and
                                    // nothing is saved.
                                    string sMsg = ServerApplication.Strings.LoadLocalString("PrenotingNotSupported", this);
                                    if (sMsg != null)
                                    {
                                        Result = base.OpenMessageBox(sMsg, Welririx.UI.Web.Controls.CmdShowMessageBox.MessageBoxType.Error, new EventDelegate(AnalyzeDelegate),
                                        Welririx.UI.Web.Controls.CmdShowMessageBox.MessageBoxButton.OK);
                                    }
                                }
                                else
                                {
                                    // Nothing changed and there is no prenote conflict, so the
                                    // record is saved directly.
                                    Result += identityBanking.Update();

                                    Result += base.CloseModalView(true, new object[] { "Refresh" });
                                }
                            }

                        }
                    }
                    else
                    {
                        Result = new Result(this, ErrorCodes.ComponentIsNullFromCompList, ResultSeverity.Error, "IdentityBanking Component is missing in OnClickSaveBankAccount().");
                    }    
                }
            }

            return Result; 
        }

        /// <summary>
        /// Callback for the message boxes opened on save. Only a first element of "Yes" saves the
        /// record, through UpdateIdentityBankingInfo rather than Update, and then closes the modal
        /// with "Refresh". Any other answer, or a null array, returns success and leaves the modal
        /// open.
        /// </summary>
        public Result AnalyzeDelegate(params object[] p_objButtonPressed)
        {
            Result Result = Result.Success;
            //We always get a 0th element back. If not, who knows WHAT is going on
            if (p_objButtonPressed != null)
            {
                //Look for string values. If it's an OK, process the side effects of the page click
                string sClicked = Converter.CastToString(p_objButtonPressed[0]);

                if (sClicked.Equals("Yes") && Result.IsSuccess == true)
                {
                    IIdentityBanking identityBanking = (IIdentityBanking)base.CompList.GetByID(m_CompId_IdentityBanking);
                    if (identityBanking.Identity.IdentityKey > 0)
                    {
                        if (identityBanking != null)
                        {
                            Result += identityBanking.UpdateIdentityBankingInfo();

                            Result += base.CloseModalView(true, new object[] { "Refresh" });
                        }

                    }
                }
            } // if we get it
            return Result;
        }


        /// <summary>
        /// Uses the same lookup as the add applet. The first matching row's bank and branch names
        /// are copied onto IdentityBanking; on failure or when no data is found, both are reset to
        /// NullDefault.StringDefault.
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
            /// Codes passed to Result, matching the add applet: 0 for a component missing from
            /// CompList, 1 for a control not found, 2 for a null component and 3 for a failed
            /// operation.
            /// </summary>
            public const long FAILEDOperation = 3;
            public static long ComponentIsNullFromCompList = 0;
            public static long ControlNotFound = 1;
            public static long ComponentIsNull = 2;
        }


    }
}
