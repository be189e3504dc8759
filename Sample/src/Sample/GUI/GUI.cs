/*
 * Wraps Windows Forms controls so that worker threads can read and change them. Each wrapper
 * builds delegates to its private "Main" methods in the constructor, and its setters and
 * operations pass those delegates to Invoke.Go, which runs them on the control's own thread
 * through Control.Invoke. Invoke.Go skips the call, or returns the type's default, when the
 * control has no handle, is disposed, or the static isQuitting flag is set. Command runs a
 * ThreadStart on a new thread, tells its ICommandUI owner before starting, and afterwards routes
 * completion through Invoke.Go onto the owner's Control, where the thread field is cleared and
 * owner.CommandDone is called. Some getters read the control directly on the calling thread rather
 * than through Invoke.Go.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Threading;

namespace Sample.GUI
{
	/// <summary>
	/// Runs one function at a time on a background thread; the thread field doubles as the running
	/// flag, set in Run and cleared only in CommandDoneMain on the owner's control thread.
	/// </summary>
	public class Command
	{
	// Variables.
		private	Thread						thread;
		protected ThreadStart				commandFunc;
		protected ICommandUI				owner;
		protected string					threadName;
		/// <summary>
		/// Completion callback run on the owner's control thread; it starts as CommandDoneMain, and
		/// the Run overload that takes a callback replaces it for that run and every later one.
		/// </summary>
		private CommandDoneFunc				commandDone;

	// Constructor.
		public				Command(ThreadStart commandFunc, ICommandUI owner)
		{
			// All is good.
				this.commandFunc = commandFunc;
				this.owner       = owner;
				commandDone      = new CommandDoneFunc(CommandDoneMain);
				// MethodInfo.ToString gives the method's signature text, such as "Void Load()",
				// which becomes the worker thread's name.
				threadName       = commandFunc.Method.ToString();
		}

		/// <summary>
		/// Leaves commandFunc, owner and threadName null, so a derived class must set commandFunc
		/// and owner before Run, since Run calls owner.CommandStarting and Main calls commandFunc.
		/// </summary>
		protected			Command()	// No commandFunc or owner, deriving class knows to add that later.
		{
			commandDone = new CommandDoneFunc(CommandDoneMain);
		}

	// Properties.
		public				bool				IsRunning
		{
			// Stays true from Run until the completion callback has run on the owner's thread, so
			// it is still true for a moment after commandFunc returns.
			get {return thread != null;}
		}

	// Operations.
		public void			Run(object sender, EventArgs e)
		{
			// A Run while a thread is recorded does nothing, and the owner gets no second
			// CommandStarting; the (sender, e) signature lets this method be hooked directly as an
			// EventHandler.
			if (thread != null)
				return;
			thread      = new Thread(new ThreadStart(Main));
			thread.Name = threadName;
			// CommandStarting runs on the calling thread and finishes before Start, so the owner's
			// setup is done before commandFunc can begin.
			owner.CommandStarting(this);
			thread.Start();
		}

		/// <summary>
		/// The given callback replaces CommandDoneMain, which is what clears the thread field;
		/// unless the callback calls CommandDoneMain, IsRunning stays true and later Run calls
		/// return at once.
		/// </summary>
		public void			Run(CommandDoneFunc commandDoneFunc, object sender, EventArgs e)
		{
			commandDone = commandDoneFunc;
			Run(sender, e);
		}

		private void		Main()
		{
			// If commandFunc throws, the exception ends here and the completion callback below
			// still runs, so the thread field is cleared.
			try
			{
				commandFunc();
			}
			catch (Exception)
			{
			}
			// This blocks the worker until the callback finishes on the owner's control thread;
			// when Invoke.Go skips the call (no handle, disposed, or quitting), the thread field
			// is never cleared.
			Invoke.Go(owner.Control, commandDone, this);
		}

		public delegate void CommandDoneFunc(Command command);
		/// <summary>
		/// Runs on the owner's control thread; the thread is cleared before CommandDone so the
		/// owner can start this command again from inside CommandDone.
		/// </summary>
		public void			CommandDoneMain(Command command)
		{
			thread = null;
			owner.CommandDone(command);
		}
	}

	public static class Invoke
	{
		/// <summary>
		/// Shared by every wrapper; once true, Go skips all marshalling and also swallows
		/// exceptions from calls already under way.
		/// </summary>
		public				 static bool				isQuitting = false;

		/// <summary>
		/// Control.Invoke runs the delegate synchronously on the thread that owns the control's
		/// handle and waits for it, so the caller sees its effect on return; the handle check
		/// avoids Invoke failing on a control that has no window yet.
		/// </summary>
		public static void Go(Control control, Delegate method, params object[] args)
		{
			if (!control.IsHandleCreated  ||  control.IsDisposed  ||  isQuitting)
				return;
			// Exceptions from the marshalled method, or from Invoke when the control goes away
			// between the check and the call, reach the caller unless quitting has begun.
			try
			{
				control.Invoke(method, args);
			}
			catch (Exception exc)
			{
				if (isQuitting)
					return;
				throw exc;
			}
		}

		/// <summary>
		/// When the call is skipped the result is default(T): null for object or TabPage, 0 for
		/// int, DialogResult.None for DialogResult.
		/// </summary>
		public static T Go<T>(Control control, Delegate method, params object[] args)
		{
			if (!control.IsHandleCreated  ||  control.IsDisposed  ||  isQuitting)
				return default(T);
			try
			{
				// The cast unboxes value results, so the delegate's return type must be exactly T;
				// TopIndexGetFunc returns int and is read with Go<int>.
				return (T) control.Invoke(method, args);
			}
			catch (Exception exc)
			{
				if (isQuitting)
					return default(T);
				throw exc;
			}
		}
	}

	/// <summary>
	/// CommandStarting is called on the thread that calls Run, and CommandDone on the thread that
	/// owns Control, which Command uses as the target for its completion marshalling.
	/// </summary>
	public interface ICommandUI
	{
		void                  CommandStarting(Command command);
		void                  CommandDone(Command command);
		Control				  Control
		{
			get;
		}
	}

	/// <summary>
	/// Every member goes through Invoke.Go, so reads return null or an empty string when the call
	/// is skipped, and writes are then dropped.
	/// </summary>
	public class ComboBox: IComboBox
	{
	// Methods to Main threads.
		delegate void                           ItemsClearFunc();
		delegate void							ItemsAddFunc(object item);
		delegate object                         SelectedItemGetFunc();
		delegate void							SelectedItemSetFunc(object item);
		delegate object[]		     		    ItemsGetFunc();
		delegate void							BackColorSetFunc(Color color);

	// Variables.
		private System.Windows.Forms.ComboBox	comboBox = null;
		private ItemsClearFunc					itemsClearFunc;
		private ItemsAddFunc					itemsAddFunc;
		private SelectedItemGetFunc				selectedItemGetFunc;
		private SelectedItemSetFunc				selectedItemSetFunc;
		private ItemsGetFunc                    itemsGetFunc;
		private BackColorSetFunc				backColorSetFunc;

	// Constructor.
		public		  ComboBox(System.Windows.Forms.ComboBox comboBox)
		{
			this.comboBox     = comboBox;
			itemsClearFunc    = new ItemsClearFunc(ItemsClearMain);
			itemsAddFunc      = new ItemsAddFunc(ItemsAddMain);
			selectedItemGetFunc = new SelectedItemGetFunc(SelectedItemGetMain);
			selectedItemSetFunc = new SelectedItemSetFunc(SelectedItemSetMain);
			itemsGetFunc      = new ItemsGetFunc(ItemsGetMain);
			backColorSetFunc  = new BackColorSetFunc(BackColorSetMain);
		}

	// Operations.
		public void                 ItemsClear()
		{
			Invoke.Go(comboBox, itemsClearFunc);
		}

		private void                ItemsClearMain()
		{
			comboBox.Items.Clear();
		}

		public void                 ItemsAdd(object item)
		{
			// Like the other wrappers, this goes through Invoke.Go and its handle, disposed and
			// quitting checks.
			Invoke.Go(comboBox, itemsAddFunc, item);
		}

		private void                ItemsAddMain(object item)
		{
			comboBox.Items.Add(item);
		}

	// Properties.
		public 			 object     SelectedItem
		{
			get	{return Invoke.Go<object>(comboBox, selectedItemGetFunc);}
			set {Invoke.Go(comboBox, selectedItemSetFunc, value);}
		}

		private object              SelectedItemGetMain()
		{
			return comboBox.SelectedItem;
		}

		private void                SelectedItemSetMain(object item)
		{
			comboBox.SelectedItem = item;
		}

		public			 object[]   Items
		{
			// ItemsGetMain copies the items on the control's thread, so the caller iterates an
			// array rather than the live Items collection that the UI thread may change.
			get {return Pointer.KeepNotNull<object>(Invoke.Go<object[]>(comboBox, itemsGetFunc));}
		}

		private 		object[]   ItemsGetMain()
		{
			// ArrayList's collection constructor copies the current items; ToArray then gives a
			// fresh object array.
			return Pointer.KeepNotNull<object>((new ArrayList(comboBox.Items).ToArray()));
		}

		public 			 Color      BackColor
		{
			set	{Invoke.Go(comboBox, backColorSetFunc, value);}
		}

		private void                BackColorSetMain(Color color)
		{
			comboBox.BackColor = color;
		}

		public			 string     Text
		{
			get
			{
				object item = SelectedItem;
				// An empty string stands for both "nothing selected" and a skipped call.
				return (item == null) ? "" : item.ToString();
			}
			set
			{
				// Each Items read and SelectedItem write is a separate marshalled call; the first
				// item Compare.Comp accepts is selected and the loop stops, and when none is
				// accepted the selection stays unchanged. Non-string items reach Compare.Comp as
				// null through the as cast.
				foreach(System.Object item in Items)
					if (Compare.Comp((item as string), value))
					{
						SelectedItem = item;
						return;
					}
			}
		}
	}

	public interface    IComboBox
	{
		void            ItemsClear();
		void            ItemsAdd(object item);
		object          SelectedItem
		{
			get; set;
		}
		object[]        Items
		{
			get;
		}
		Color           BackColor
		{
			set;
		}
		string          Text
		{
			get; set;
		}
	}

	/// <summary>
	/// The text is read directly on the calling thread, while writes are marshalled to the label's
	/// thread.
	/// </summary>
	public class Label: ILabel
	{
	// Methods to Main threads.
		delegate void							TextSetFunc(string text);

	// Variables.
		private System.Windows.Forms.Label		label = null;
		private TextSetFunc						textSetFunc;

	// Constructor.
		public		  Label(System.Windows.Forms.Label label)
		{
			this.label    = label;
			textSetFunc	  = new TextSetFunc(TextSetMain);
		}

	// Properties.
		public			 string     Text
		{
			get                 {return label.Text;}
			set                 {Invoke.Go(label, textSetFunc, value);}
		}

		private void                TextSetMain(string text)
		{
			label.Text = text;
		}
	}

	public interface    ILabel
	{
		string          Text
		{
			get; set;
		}
	}

	/// <summary>
	/// Text is read directly on the calling thread; Text and BackColor writes go through Invoke.Go.
	/// </summary>
	public class TextBox: ITextBox
	{
		// Methods to Main threads.
		delegate void							TextSetFunc(string text);
		delegate void							BackColorSetFunc(Color color);

		// Variables.
		private System.Windows.Forms.TextBox			textBox = null;
		private TextSetFunc						textSetFunc;
		private BackColorSetFunc				backColorSetFunc;

		// Constructor.
		public		  TextBox(System.Windows.Forms.TextBox textBox)
		{
			this.textBox     = textBox;
			textSetFunc		 = new TextSetFunc(TextSetMain);
			backColorSetFunc = new BackColorSetFunc(BackColorSetMain);
		}

		// Properties.
		public			 string     Text
		{
			get                 {return textBox.Text;}
			set                 {Invoke.Go(textBox, textSetFunc, value);}
		}

		private void                TextSetMain(string text)
		{
			textBox.Text = text;
		}

		public Color BackColor
		{
			set { Invoke.Go(textBox, backColorSetFunc, value); }
		}

		private void BackColorSetMain(Color color)
		{
			textBox.BackColor = color;
		}
	}

	public interface    ITextBox
	{
		string          Text
		{
			get; set;
		}
		Color			BackColor
		{
			set;
		}
	}

	/// <summary>
	/// Checked is read without marshalling; writes go through Invoke.Go, so any CheckedChanged
	/// handlers run on the checkbox's thread.
	/// </summary>
	public class CheckBox: ICheckBox
	{
		// Methods to Main threads.
		delegate void							CheckedSetFunc(bool check);

		// Variables.
		private System.Windows.Forms.CheckBox	checkBox = null;
		private CheckedSetFunc					checkedSetFunc;

		// Constructor.
		public		  CheckBox(System.Windows.Forms.CheckBox checkBox)
		{
			this.checkBox     = checkBox;
			checkedSetFunc	  = new CheckedSetFunc(CheckedSetMain);
		}

		// Properties.
		public			 bool		Checked
		{
			get                 {return checkBox.Checked;}
			set                 {Invoke.Go(checkBox, checkedSetFunc, value);}
		}

		private void                CheckedSetMain(bool check)
		{
			checkBox.Checked = check;
		}
	}

	public interface    ICheckBox
	{
		bool            Checked
		{
			get; set;
		}
	}

	/// <summary>
	/// ControlsAdd can take a control built on another thread and attaches it on the panel's
	/// thread.
	/// </summary>
	public class Panel: IPanel
	{
		// Methods to Main threads.
		delegate void ControlsClearFunc();
		delegate void ControlsAddFunc(System.Windows.Forms.Control value);
	   
		// Variables.
		private System.Windows.Forms.Panel panel = null;
		private ControlsClearFunc controlsClearFunc;
		private ControlsAddFunc controlsAddFunc;
	  
		// Constructor.
		public Panel(System.Windows.Forms.Panel panel)
		{
			this.panel = panel;
			controlsClearFunc = new ControlsClearFunc(ControlsClearMain);
			controlsAddFunc      = new ControlsAddFunc(ControlsAddMain);
		}
	  
		// Operations.
		public void ControlsClear()
		{
			Invoke.Go(panel, controlsClearFunc);
		}
	  
		private void                ControlsClearMain()
		{
			panel.Controls.Clear();
		}
	  
		public void                 ControlsAdd(System.Windows.Forms.Control value)
		{
			Invoke.Go(panel, controlsAddFunc, value);
		}
	  
		private void                ControlsAddMain(System.Windows.Forms.Control value)
		{
			panel.Controls.Add(value);
		}
	}

	public interface IPanel
	{
		void ControlsClear();
		void ControlsAdd(System.Windows.Forms.Control value);
	}

	/// <summary>
	/// Getters read the bar directly; each setter is one marshalled call, so several settings cost
	/// one round trip each.
	/// </summary>
	public class ProgressBar: IProgressBar
	{
	// Methods to Main threads.
		delegate void                            MaximumSetFunc(int val);
		delegate void                            MinimumSetFunc(int val);
		delegate void                            ValueSetFunc(int val);

	// Variables.
		private System.Windows.Forms.ProgressBar progressBar = null;
		private MaximumSetFunc                   maximumSetFunc;
		private MinimumSetFunc                   minimumSetFunc;
		private ValueSetFunc                     valueSetFunc;

	// Constructor.
		public				ProgressBar(System.Windows.Forms.ProgressBar progressBar)
		{
			// All is good.
				this.progressBar  = progressBar;
				maximumSetFunc    = new MaximumSetFunc(MaximumSetMain);
				minimumSetFunc    = new MinimumSetFunc(MinimumSetMain);
				valueSetFunc      = new ValueSetFunc(ValueSetMain);
		}

	// Properties.
		public				 int  Maximum
		{
			get                  {return progressBar.Maximum;}
			set                  {Invoke.Go(progressBar, maximumSetFunc, value);}
		}

		private					void MaximumSetMain(int value)
		{
			progressBar.Maximum = value;
		}

		public				 int  Minimum
		{
			get                  {return progressBar.Minimum;}
			set                  {Invoke.Go(progressBar, minimumSetFunc, value);}
		}

		private					void MinimumSetMain(int value)
		{
			progressBar.Minimum = value;
		}

		public				 int  Value
		{
			get                  {return progressBar.Value;}
			// Windows Forms throws ArgumentOutOfRangeException for a Value outside Minimum to
			// Maximum, for example 150 with a range of 0 to 100, and Invoke.Go passes it back to
			// the caller unless quitting.
			set                  {Invoke.Go(progressBar, valueSetFunc, value);}
		}

		private					void ValueSetMain(int value)
		{
			progressBar.Value = value;
		}
	}

	public interface       IProgressBar
	{
		int                Maximum
		{
			get; set;
		}
		int                Minimum
		{
			get; set;
		}
		int                Value
		{
			get; set;
		}
	}

	public class ListBox: IListBox
	{
	// Methods to Main threads.
		delegate void							ItemsClearFunc();
		delegate void							ItemsAddFunc(object item);
		delegate void							ItemsRemoveFunc(object item);
		delegate object                         SelectedItemGetFunc();
		delegate void							SelectedItemSetFunc(object value);
		delegate void							SelectedIndexSetFunc(int value);
		delegate int							TopIndexGetFunc();
		delegate void                           TopIndexSetFunc(int value);
		delegate void                           RedrawFunc(int index);

	// Variables.
		private System.Windows.Forms.ListBox	listBox = null;
		private ItemsClearFunc					itemsClearFunc;
		private ItemsAddFunc					itemsAddFunc;
		private ItemsRemoveFunc					itemsRemoveFunc;
		private SelectedItemGetFunc				selectedItemGetFunc;
		private SelectedItemSetFunc				selectedItemSetFunc;
		private SelectedIndexSetFunc			selectedIndexSetFunc;
		private TopIndexGetFunc                 topIndexGetFunc;
		private TopIndexSetFunc                 topIndexSetFunc;
		private RedrawFunc                      redrawFunc;

	// Constructor.
		public		  ListBox(System.Windows.Forms.ListBox listBox)
		{
			this.listBox        = listBox;
			itemsClearFunc      = new ItemsClearFunc(ItemsClearMain);
			itemsAddFunc        = new ItemsAddFunc(ItemsAddMain);
			itemsRemoveFunc     = new ItemsRemoveFunc(ItemsRemoveMain);
			selectedItemGetFunc = new SelectedItemGetFunc(SelectedItemGetMain);
			selectedItemSetFunc = new SelectedItemSetFunc(SelectedItemSetMain);
			selectedIndexSetFunc= new SelectedIndexSetFunc(SelectedIndexSetMain);
			topIndexGetFunc     = new TopIndexGetFunc(TopIndexGetMain);
			topIndexSetFunc     = new TopIndexSetFunc(TopIndexSetMain);
			redrawFunc          = new RedrawFunc(RedrawMain);
		}

	// Operations.
		public void                 ItemsClear()
		{
			Invoke.Go(listBox, itemsClearFunc);
		}

		private void                ItemsClearMain()
		{
			listBox.Items.Clear();
		}

		/// <summary>
		/// This reads the count directly on the calling thread, unlike the marshalled item changes.
		/// </summary>
		public 			 int        ItemsCount()
		{
			return listBox.Items.Count;
		}

		public 			 void       ItemsAdd(object item)
		{
			Invoke.Go(listBox, itemsAddFunc, item);
		}

		private 		void       ItemsAddMain(object item)
		{
			listBox.Items.Add(item);
		}

		public 			 void       ItemsRemove(object item)
		{
			Invoke.Go(listBox, itemsRemoveFunc, item);
		}

		private 		void       ItemsRemoveMain(object item)
		{
			listBox.Items.Remove(item);
		}

	// Properties.
		public			 int		ItemHeight
		{
			get {return listBox.ItemHeight;}
		}

		public			 Size		Size
		{
			get {return listBox.Size;}
		}

		public			 int		TopIndex
		{
			// The value is read on the list's thread, and 0 comes back when the call is skipped.
			get {return Invoke.Go<int>(listBox, topIndexGetFunc);}
			set {Invoke.Go(listBox, topIndexSetFunc, value);}
		}

		private 		int		TopIndexGetMain()
		{
			return listBox.TopIndex;
		}

		private 		void	TopIndexSetMain(int value)
		{
			listBox.TopIndex = value;
		}

		public 			 object     SelectedItem
		{
			get {return Invoke.Go<object>(listBox, selectedItemGetFunc);}
			set {Invoke.Go(listBox, selectedItemSetFunc, value);}
		}

		private 		object     SelectedItemGetMain()
		{
			return listBox.SelectedItem;
		}

		private 		void       SelectedItemSetMain(object value)
		{
			listBox.SelectedItem = value;
		}

		public			 int        SelectedIndex
		{
			// Windows Forms takes -1 to clear the selection; other out-of-range indexes throw and
			// reach the caller.
			set {Invoke.Go(listBox, selectedIndexSetFunc, value);}
		}

		private void                SelectedIndexSetMain(int value)
		{
			listBox.SelectedIndex = value;
		}

		public 			 void       Redraw(int index)
		{
			Invoke.Go(listBox, redrawFunc, index);
		}

		/// <summary>
		/// GetItemRectangle throws for an index outside the item range; Invalidate marks only that
		/// item's rectangle, and Update repaints it at once instead of waiting for the next paint
		/// cycle.
		/// </summary>
		private 		void       RedrawMain(int index)
		{
			listBox.Invalidate(listBox.GetItemRectangle(index));
			listBox.Update();
		}

		public			 string     Text
		{
			get
			{
				object item = SelectedItem;
				// Uses the marshalled SelectedItem, so no selection and a skipped call both give
				// an empty string.
				return (item == null) ? "" : item.ToString();
			}
		}
	}

	public interface    IListBox
	{
		void            ItemsClear();
		int             ItemsCount();
		void            ItemsAdd(object item);
		void            ItemsRemove(object item);
		int             ItemHeight
		{
			get;
		}
		Size			Size
		{
			get;
		}
		int				TopIndex
		{
			get; set;
		}
		object          SelectedItem
		{
			get; set;
		}
		int             SelectedIndex
		{
			set;
		}
		void            Redraw(int index);
		string          Text
		{
			get;
		}
	}

	public class TabControl: ITabControl
	{
		// Methods to Main threads.
		delegate TabPage						SelectedTabGetFunc();
		delegate void							SelectedTabSetFunc(TabPage value);
		delegate void							TabPagesRemoveFunc(TabPage page);

		// Variables.
		private System.Windows.Forms.TabControl tabControl = null;
		private SelectedTabSetFunc				selectedTabSetFunc;
		private SelectedTabGetFunc				selectedTabGetFunc;
		private TabPagesRemoveFunc              tabPagesRemoveFunc;

		// Constructor.
		public		  TabControl(System.Windows.Forms.TabControl tabControl)
		{
			this.tabControl   = tabControl;
			selectedTabSetFunc = new SelectedTabSetFunc(SelectedTabSetMain);
			selectedTabGetFunc = new SelectedTabGetFunc(SelectedTabGetMain);
			tabPagesRemoveFunc = new TabPagesRemoveFunc(TabPagesRemoveMain);
		}

		// Properties.
		public			 TabPage    SelectedTab
		{
			// A skipped call gives null, the same as no selected tab.
			get {return Invoke.Go<TabPage>(tabControl, selectedTabGetFunc);}
			set {Invoke.Go(tabControl, selectedTabSetFunc, value);}
		}

		private TabPage				SelectedTabGetMain()
		{
			return tabControl.SelectedTab;
		}

		private void				SelectedTabSetMain(TabPage value)
		{
			tabControl.SelectedTab = value;
		}

		// Operations.
		public void					TabPagesRemove(TabPage page)
		{
			Invoke.Go(tabControl, tabPagesRemoveFunc, page);
		}

		private void				TabPagesRemoveMain(TabPage page)
		{
			tabControl.TabPages.Remove(page);
		}
	}

	public interface     ITabControl
	{
		TabPage          SelectedTab
		{
			get; set;
		}
		void             TabPagesRemove(TabPage page);
	}

	public class Form: IForm
	{
		// Methods to Main threads.
		delegate void							TextSetFunc(string text);
		delegate DialogResult					MessageBoxShowFunc(IWin32Window owner, string text, string caption, MessageBoxButtons buttons);

		// Variables.
		private System.Windows.Forms.Form		form = null;
		private TextSetFunc						textSetFunc;
		private MessageBoxShowFunc				messageBoxShowFunc;

		// Constructor.
		public		  Form(System.Windows.Forms.Form form)
		{
			this.form				  = form;
			textSetFunc				  = new TextSetFunc(TextSetMain);
			messageBoxShowFunc		  = new MessageBoxShowFunc(MessageBoxShowMain);
		}

		// Properties.
		public			 string     Text
		{
			get					{return form.Text;}
			set					{Invoke.Go(form, textSetFunc, value);}
		}

		private void				TextSetMain(string text)
		{
			form.Text = text;
		}

		/// <summary>
		/// The dialog runs on the form's thread while the calling worker waits until it closes;
		/// when the call is skipped the result is DialogResult.None.
		/// </summary>
		public DialogResult			MessageBoxShow(IWin32Window owner, string text, string caption, MessageBoxButtons buttons)
		{
			return Invoke.Go<DialogResult>(form, messageBoxShowFunc, owner, text, caption, buttons);
		}

		private DialogResult		MessageBoxShowMain(IWin32Window owner, string text, string caption, MessageBoxButtons buttons)
		{
			return MessageBox.Show(owner, text, caption, buttons);
		}
	}

	public interface    IForm
	{
		string          Text
		{
			get; set;
		}
		DialogResult    MessageBoxShow(IWin32Window owner, string text, string caption, MessageBoxButtons buttons);
	}

    /// <summary>
    /// The public operations write the message fields on the calling thread, and Show then reads
    /// them on the label's thread; after each call at most one of the three fields is non-null.
    /// </summary>
    public class StatusLabel: IStatusLabel
    {
        string                              success  = null;  // The messages we display.
        string                              failure  = null;
        string                              progress = null;

    // Methods to Main thread
        delegate void                       ShowFunc();

    // Variables.
        private System.Windows.Forms.Label  label;     // The label that is our UI for this object.
        private ShowFunc                    showFunc;   // The Main method to Show something in the label.

    // Constructor
        public                  StatusLabel(System.Windows.Forms.Label label)
        {
            this.label = label;
            showFunc   = new ShowFunc(Show);
        }

    // Operations
        public void             Success(string message)
        {
            success  = message;
            failure  = progress = null;
            Invoke.Go(label, showFunc);
        }

        public void             Failure(string message)
        {
            failure  = message;
            success  = progress = null;
            Invoke.Go(label, showFunc);
        }

        /// <summary>
        /// Messages are joined with two spaces, so {"a", "b", "c"} gives "a  b  c"; an empty array
        /// leaves failure as "", which is non-null, so the label shows an empty red bar.
        /// </summary>
        public void             Failure(string[] errors)
        {
            string sep = "";
            failure  = "";
            success  = progress = null;
            foreach(string error in errors)
            {
                failure += sep;
                failure += error;
                sep = "  ";
            }
            Invoke.Go(label, showFunc);
        }

        public void             Progress(string message)
        {
            progress = message;
            failure  = success = null;
            Invoke.Go(label, showFunc);
        }

        /// <summary>
        /// Chooses the first non-null field in the order success, failure, progress; when all three
        /// are null, for example after Success(null), the label is hidden.
        /// </summary>
        public void             Show()  // Should only be called by function Main.
        {
            if (success != null)
            {
                label.Visible   = true;
                label.Text      = success;
                label.BackColor = Color.LightGreen;
            }
            else
            if (failure != null)
            {
                label.Visible   = true;
                label.Text      = failure;
                label.BackColor = Color.PaleVioletRed;
            }
            else
            if (progress != null)
            {
                label.Visible   = true;
                label.Text      = progress;
                label.BackColor = Color.Yellow;
            }
            else    // Clear.
                label.Visible   = false;
        }
    }

    /// <summary>
    /// Each method replaces whatever message was shown before.
    /// </summary>
    public interface    IStatusLabel
    {
        void            Success(string message);
        void            Failure(string message);
        void            Failure(string[] errors);
        void            Progress(string message);
    }
}
