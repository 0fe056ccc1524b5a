// Stands in for the Welririx framework: the web controls, the dynamic GUI builder and the page base that runs an applet's rules.
using System;
using System.Web;
using System.Web.UI;
using Welririx.Core;

namespace Welririx.UI.Web.Controls
{
    /// <summary>A control whose value is bound to a component property, "CompId.Property".</summary>
    public interface IBindable
    {
        string Bind { get; set; }
        string Value { get; set; }
    }

    public class GroupArea : System.Web.UI.WebControls.Panel
    {
    }

    public class UserControlContainer : System.Web.UI.WebControls.PlaceHolder
    {
    }

    public class Label : System.Web.UI.WebControls.Label
    {
    }

    public class EditBox : System.Web.UI.WebControls.TextBox, IBindable
    {
        private string m_TextChangedRuleId;

        public string Bind { get; set; }
        public string Caption { get; set; }
        public string Value { get { return Text; } set { Text = value; } }

        /// <summary>The applet method that runs when the text changes.</summary>
        public string TextChangedRuleId
        {
            get { return m_TextChangedRuleId; }
            set { m_TextChangedRuleId = value; AutoPostBack = true; }
        }

        protected override void Render(HtmlTextWriter p_Writer)
        {
            p_Writer.Write("<label>" + HttpUtility.HtmlEncode(Caption) + "</label> ");
            base.Render(p_Writer);
        }
    }

    public class DropDownBox : System.Web.UI.WebControls.DropDownList, IBindable
    {
        public string Bind { get; set; }
        public string Caption { get; set; }

        public string Value
        {
            get { return SelectedValue; }
            set
            {
                ClearSelection();
                System.Web.UI.WebControls.ListItem item = Items.FindByValue(value);
                if (item != null)
                {
                    item.Selected = true;
                }
            }
        }

        protected override void Render(HtmlTextWriter p_Writer)
        {
            p_Writer.Write("<label>" + HttpUtility.HtmlEncode(Caption) + "</label> ");
            base.Render(p_Writer);
        }
    }

    public class CheckBox : System.Web.UI.WebControls.CheckBox, IBindable
    {
        public string Bind { get; set; }
        public string Value { get { return Checked.ToString(); } set { Checked = Converter.CastToString(value) == bool.TrueString; } }
    }

    public class RadioButton : System.Web.UI.WebControls.RadioButton
    {
        private string m_SelectRuleId;

        /// <summary>The applet method that runs when the button is chosen.</summary>
        public string SelectRuleId
        {
            get { return m_SelectRuleId; }
            set { m_SelectRuleId = value; AutoPostBack = true; }
        }
    }

    /// <summary>The dialog's button bar; its Save button runs the applet method SaveRuleId.</summary>
    public class NavigationBar : System.Web.UI.WebControls.WebControl
    {
        public string SaveRuleId { get; set; }

        protected override void RenderContents(HtmlTextWriter p_Writer)
        {
            p_Writer.Write("<a href=\"" + HttpUtility.HtmlAttributeEncode(Page.ClientScript.GetPostBackClientHyperlink(this, "Save")) + "\">Save</a>");
        }
    }

    public class CmdShowMessageBox
    {
        public enum MessageBoxType { Information, Error, YesNo }
        public enum MessageBoxButton { OK, OKCancel }
    }

    /// <summary>Adds controls to a parent control found under the root.</summary>
    public class DynamicGUI
    {
        public enum ControlAlignment { Top, Bottom }

        private readonly Control m_Root;
        private Control m_Parent;

        public DynamicGUI(Control p_Root)
        {
            m_Root = m_Parent = p_Root;
        }

        public Result SetParent(string p_Id)
        {
            m_Parent = ControlBinder.Find(m_Root, c => c.ID == p_Id) ?? m_Parent;
            return m_Parent.ID == p_Id ? Result.Success : new Result(this, 0, Core.Framework.Exceptions.ResultSeverity.Error, p_Id + " is missing.");
        }

        /// <summary>The radio buttons of one parent form one group.</summary>
        public Result AddRadioButton(RadioButton p_RadioButton)
        {
            p_RadioButton.GroupName = m_Parent.ID;
            m_Parent.Controls.Add(p_RadioButton);
            m_Parent.Controls.Add(new LiteralControl("<br/>"));
            return Result.Success;
        }

        public Result AddLabel(Label p_Label, ControlAlignment p_Alignment, bool p_bNewLine)
        {
            int index = p_Alignment == ControlAlignment.Top ? 0 : m_Parent.Controls.Count;
            if (p_bNewLine)
            {
                m_Parent.Controls.AddAt(index, new LiteralControl("<br/>"));
            }
            m_Parent.Controls.AddAt(index, p_Label);
            return Result.Success;
        }
    }

    /// <summary>
    /// Gives the applet kept in the session this page, runs its InitialLoad on every request, runs the
    /// rule or message box answer that posted back, and shows a pending message box.
    /// </summary>
    public class Page : System.Web.UI.Page
    {
        private ChildVisualApplet m_Applet;
        private MessageBox m_Answered;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // The box shown on the last page is answered by this request, or left unanswered.
            m_Answered = Session[ChildVisualApplet.MessageKey] as MessageBox;
            Session.Remove(ChildVisualApplet.MessageKey);
            m_Applet = Session[ChildVisualApplet.AppletKey] as ChildVisualApplet;
            if (m_Applet != null)
            {
                Show(m_Applet.Attach(this));
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (IsPostBack && m_Applet != null)
            {
                Show(m_Applet.RunRule(Request.Form["__EVENTTARGET"], Request.Form["__EVENTARGUMENT"], m_Answered));
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            MessageBox box = Session[ChildVisualApplet.MessageKey] as MessageBox;
            if (box != null && Response.RedirectLocation == null)
            {
                string buttons = NullDefault.StringDefault;
                foreach (string button in box.Type == CmdShowMessageBox.MessageBoxType.YesNo ? new[] { "Yes", "No" } : new[] { "OK" })
                {
                    buttons += " <a href=\"javascript:__doPostBack('" + ChildVisualApplet.MessageKey + "','" + button + "')\">" + button + "</a>";
                }
                ClientScript.GetPostBackEventReference(this, NullDefault.StringDefault);
                Form.Controls.AddAt(0, new LiteralControl("<div id=\"MessageBox\">" + HttpUtility.HtmlEncode(box.Text) + buttons + "</div>"));
            }
        }

        private void Show(Result p_Result)
        {
            if (!p_Result.IsSuccess)
            {
                m_Applet.OpenMessageBox(p_Result.Message);
            }
        }
    }
}
