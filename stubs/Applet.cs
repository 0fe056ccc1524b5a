// Stands in for the Welririx framework: the modal applet base, its message boxes and the binding of controls to components.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.UI;
using Welririx.Core;
using Welririx.Core.Framework.Exceptions;
using Welririx.UI;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.UI.Web.Events
{
    /// <summary>Receives the button a message box was answered with.</summary>
    public delegate Result EventDelegate(params object[] p_Args);
}

namespace Welririx.UI
{
    /// <summary>Moves values between bound controls ("CompId.Property") and the components.</summary>
    public static class ControlBinder
    {
        public static Control Find(Control p_Root, Func<Control, bool> p_Match)
        {
            return All(p_Root).FirstOrDefault(p_Match);
        }

        public static IEnumerable<Control> All(Control p_Root)
        {
            yield return p_Root;
            foreach (Control child in p_Root.Controls)
            {
                foreach (Control control in All(child))
                {
                    yield return control;
                }
            }
        }

        /// <summary>Sets every bound control under the root from its component property.</summary>
        public static void Fill(Control p_Root, CompList p_Components)
        {
            foreach (IBindable control in All(p_Root).OfType<IBindable>())
            {
                object component;
                PropertyInfo property = Property(control, p_Components, out component);
                if (property != null)
                {
                    control.Value = Converter.ToText(property.GetValue(component));
                }
            }
        }

        /// <summary>Writes every bound, visible, enabled control under the root into its component.</summary>
        public static void Write(Control p_Root, CompList p_Components)
        {
            foreach (Control control in All(p_Root).Where(c => c is IBindable && c.Visible && ((System.Web.UI.WebControls.WebControl)c).Enabled))
            {
                object component;
                PropertyInfo property = Property((IBindable)control, p_Components, out component);
                if (property != null)
                {
                    property.SetValue(component, Value(control, p_Components));
                }
            }
        }

        /// <summary>A bound control's value as the type of its property; otherwise its text.</summary>
        public static object Value(Control p_Control, CompList p_Components)
        {
            IBindable control = p_Control as IBindable;
            object component;
            PropertyInfo property = control == null ? null : Property(control, p_Components, out component);
            return property != null ? Converter.ChangeType(control.Value, property.PropertyType) : (object)(control != null ? control.Value : null);
        }

        private static PropertyInfo Property(IBindable p_Control, CompList p_Components, out object p_Component)
        {
            string[] bind = (p_Control.Bind ?? NullDefault.StringDefault).Split('.');
            p_Component = bind.Length == 2 ? p_Components.GetByID(bind[0]) : null;
            return p_Component == null ? null : p_Component.GetType().GetProperty(bind[1]);
        }
    }
}

namespace Welririx.UI.Web
{
    public class ViewContext
    {
        /// <summary>ID of the control whose rule is running.</summary>
        public string SourceID { get; internal set; }
    }

    public class MessageBox
    {
        public string Text;
        public CmdShowMessageBox.MessageBoxType Type;
        public EventDelegate Answer;
    }

    /// <summary>
    /// A modal applet: kept in the session while its window is open, with its components and the
    /// page it is shown on; closing it hands its values to the page that opened it.
    /// </summary>
    public abstract class ChildVisualApplet
    {
        public const string AppletKey = "Welririx.Applet";
        public const string MessageKey = "Welririx.MessageBox";
        public const string ReturnedKey = "Welririx.Returned";

        private System.Web.UI.Page m_Page;
        private string m_LauncherUrl;
        private string m_Title;

        protected ChildVisualApplet()
        {
            VContext = new ViewContext();
        }

        /// <summary>What the framework does for a launcher: creates the applet for the named user.</summary>
        public static T Create<T>(string p_UserName) where T : ChildVisualApplet, new()
        {
            T applet = new T();
            applet.CurrentUser = new User(p_UserName);
            applet.m_LauncherUrl = HttpContext.Current.Request.RawUrl;
            applet.SetDefaultValues();
            return applet;
        }

        protected abstract string PageUrl { get; }
        protected string PagePath { get { return "~"; } }
        protected CompList CompList { get; private set; }
        protected User CurrentUser { get; private set; }
        protected ViewContext VContext { get; private set; }

        protected virtual Result SetDefaultValues()
        {
            CompList = new CompList(CurrentUser);
            return Result.Success;
        }

        public virtual Result InitView(object p_obj)
        {
            return Result.Success;
        }

        protected virtual Result InitialLoad()
        {
            m_Page.Title = m_Title;
            return Result.Success;
        }

        protected virtual void CleanUpStateSettings()
        {
            HttpContext.Current.Session.Remove(AppletKey);
        }

        internal Result Attach(System.Web.UI.Page p_Page)
        {
            m_Page = p_Page;
            return InitialLoad();
        }

        /// <summary>Runs the rule of the control that posted back, or the answer to the message box.</summary>
        internal Result RunRule(string p_Target, string p_Argument, MessageBox p_Answered)
        {
            Control source = p_Target == null ? null : m_Page.FindControl(p_Target);
            string rule = source is RadioButton ? ((RadioButton)source).SelectRuleId
                : source is EditBox ? ((EditBox)source).TextChangedRuleId
                : source is NavigationBar ? ((NavigationBar)source).SaveRuleId : null;
            EventDelegate answer = p_Target == MessageKey && p_Answered != null ? p_Answered.Answer : null;
            Result Result = Result.Success;
            if (!string.IsNullOrEmpty(rule) || answer != null)
            {
                VContext.SourceID = source == null ? p_Target : source.ID;
                ControlBinder.Write(m_Page, CompList);
                Result = answer != null ? answer(p_Argument) : (Result)GetType().GetMethod(rule, Type.EmptyTypes).Invoke(this, null);
                ControlBinder.Fill(m_Page, CompList);
            }
            return Result;
        }

        protected Result OpenModalWindow(string p_Url, int p_Width, int p_Height, string p_Title)
        {
            m_Title = p_Title;
            HttpContext.Current.Session[AppletKey] = this;
            HttpContext.Current.Response.Redirect(p_Url, false);
            return Result.Success;
        }

        public Result OpenMessageBox(string p_Message)
        {
            return OpenMessageBox(p_Message, CmdShowMessageBox.MessageBoxType.Information);
        }

        public Result OpenMessageBox(string p_Message, CmdShowMessageBox.MessageBoxType p_Type)
        {
            return OpenMessageBox(p_Message, p_Type, null, CmdShowMessageBox.MessageBoxButton.OK);
        }

        public Result OpenMessageBox(string p_Message, CmdShowMessageBox.MessageBoxType p_Type, EventDelegate p_Answer, CmdShowMessageBox.MessageBoxButton p_Button)
        {
            HttpContext.Current.Session[MessageKey] = new MessageBox { Text = p_Message, Type = p_Type, Answer = p_Answer };
            return Result.Success;
        }

        protected Result CloseModalView(bool p_bClose, object[] p_Values)
        {
            CleanUpStateSettings();
            HttpContext.Current.Session[ReturnedKey] = p_Values;
            HttpContext.Current.Response.Redirect(m_LauncherUrl, false);
            return Result.Success;
        }

        /// <summary>Loads the user control into the container and fills its bound controls.</summary>
        protected Result SwapView(string p_Container, string p_Path)
        {
            Control container = FindControl(p_Container);
            if (!(container is UserControlContainer))
            {
                return new Result(this, 0, ResultSeverity.Error, p_Container + " is missing.");
            }
            Control view = m_Page.LoadControl(p_Path);
            view.ID = VirtualPathUtility.GetFileName(p_Path).Split('.')[0];
            container.Controls.Clear();
            container.Controls.Add(view);
            ControlBinder.Fill(view, CompList);
            return Result.Success;
        }

        /// <summary>Finds a control of the page by unique name or by ID.</summary>
        protected System.Web.UI.Control FindControl(string p_Name)
        {
            return m_Page.FindControl(p_Name) ?? ControlBinder.Find(m_Page, c => c.ID == p_Name);
        }

        protected T FindControl<T>(string p_Name) where T : Control
        {
            return FindControl(p_Name) as T;
        }

        /// <summary>The unique name of the control with this ID.</summary>
        protected string GetDecoratedName(string p_Id)
        {
            Control control = FindControl(p_Id);
            return control == null ? p_Id : control.UniqueID;
        }

        protected Result ShowControl(string p_Id, bool p_bShow)
        {
            Control control = FindControl(p_Id);
            if (control == null)
            {
                return new Result(this, 0, ResultSeverity.Error, p_Id + " is missing.");
            }
            control.Visible = p_bShow;
            return Result.Success;
        }

        protected bool ValidatePageControls()
        {
            m_Page.Validate();
            return m_Page.IsValid;
        }

        /// <summary>The value of the first control whose ID contains the text.</summary>
        protected object GetControlValContaining(string p_Text)
        {
            Control control = ControlBinder.Find(m_Page, c => c.ID != null && c.ID.Contains(p_Text));
            return control == null ? null : ControlBinder.Value(control, CompList);
        }
    }
}
