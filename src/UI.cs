using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using System.Windows.Forms;
using ColorDemagnifier.Properties;

namespace ColorDemagnifier{
	/// <summary>
	/// The main form, UI and update timer.
	/// </summary>
	public class MainForm : Form {
		Magnifier mag;
		Timer magTimer;
		Lens lens;
		AboutBox aboutbox;
		System.ComponentModel.IContainer components;
		
		/// <summary>
		/// Initializes various UI elements.
		/// </summary>
		public MainForm() {
			// Initialize form
			InitializeComponent();
			
			aboutbox = new AboutBox();
			Text = aboutbox.AssemblyTitle;
			Icon = Resources.cdmag_icon;
			
			MaximizeBox = false;
			AutoSize = true;
			AutoSizeMode = AutoSizeMode.GrowAndShrink;
			MinimumSize = new Size(300,0);
			
			// clean up
			mag = new Magnifier();
			// The magnifier is released on close; the timer is disposed by a later FormClosing
			// handler, so a tick between the two would find mag null.
			this.FormClosing += (sender, e) => {
				mag.Uninitialize();
				mag = null;
			};
			
			// Create magnifier
			lens = new Lens();
			lens.Visible = true;
			mag.Attach(lens);
			mag.SetClickThroughMode(lens, true);
			
			magTimer = new Timer();
			magTimer.Tick += (sender, e) => {
				// continously update the magnifier
				lens.GoTopmostWithoutFocus();
				
				// When full screen, the lens does not move, so the source stays put and only a
				// redraw is needed. Full screen is told by the missing border: Mono on 64-bit never
				// reads WindowState back as Maximized.
				if (lens.FormBorderStyle == FormBorderStyle.None) {
					mag.Invalidate();
					return;
				}
				
				// get mouse location on the desktop, and offset it by the magnifier's size so that the mouse cursor is at the
				// center of the magnifier, then account in the extra borders the Form has
				Point cursPos = Cursor.Position - new Size(lens.Width / 2, lens.Height / 2);
				// srcPos is the lens client area's screen position moved by the same step the lens
				// is about to take, so the source matches where the client area will be once
				// Location is set below.
				Point srcPos = lens.ClientLocationInScreen + new Size(cursPos.X - lens.Left, cursPos.Y - lens.Top);
				// update the magnification source and magnifier position
				mag.UpdateSource(srcPos);
				lens.Location = cursPos;
			};
			// Ten milliseconds keeps the lens close behind the mouse; each tick moves the window
			// and redraws.
			magTimer.Interval = 10;
			magTimer.Start();
			FormClosing += (sender, e) => {
				magTimer.Dispose();
			};
			
			createMenu();
		}
		
		/// <summary>
		/// Creates menu that includes miscellaneous options and a vision filter effect menu.
		/// </summary>
		void createMenu() {
			//<Mode>
			ToolStripMenuItem mode = new ToolStripMenuItem("Mode");
			ToolStripMenuItem tracks = new ToolStripMenuItem("Track Mouse");
			ToolStripMenuItem fullscreen = new ToolStripMenuItem("Full Screen");
			ToolStripMenuItem nolens = new ToolStripMenuItem("Hide Lens");
			MenuItemGroup modes = new MenuItemGroup(tracks, fullscreen, nolens);
			mode.DropDownItems.AddRange(modes.ToArray());
			modes.ChoiceChanged +=
				delegate(object sender, EventArgs e) {
					// Resizing and showing the lens can take focus away; it is given back only if
					// this form had it. Activate, unlike Focus, also wins it back under Mono, where
					// the lens is activated by the window manager after this handler.
					bool hadFocus = Focused;
					lens.SetFullScreen(fullscreen.Checked);
					lens.Visible = !nolens.Checked;
					mag.Resize(lens);
					
					// In full-screen mode the lens keeps its position; otherwise it is centred on
					// the cursor straight away instead of on the next tick.
					if(!fullscreen.Checked) {
						lens.Left = Cursor.Position.X - lens.Width / 2;
						lens.Top = Cursor.Position.Y - lens.Height / 2;
					}
					mag.UpdateSource(lens.ClientLocationInScreen);
					// Click-through is set again after the lens changes, as in the constructor.
					mag.SetClickThroughMode(lens, true);
					
					if(hadFocus) Activate();
				};
			// Clicking the item goes through MenuItemGroup, so the default also runs the
			// ChoiceChanged handler above.
			tracks.PerformClick(); // default
			//</mode>
			
			//<vision>
			ToolStripMenuItem vision = new ToolStripMenuItem("Vision");
			MenuItemGroup visions = new MenuItemGroup();
			foreach (VisionModel.Type modeltype in new VisionModel().ToArray()) {
				ToolStripMenuItem item = new ToolStripMenuItem(modeltype.Name);
				item.Tag = modeltype;
				item.CheckedChanged +=
					delegate(object sender, EventArgs e) {
						ToolStripMenuItem menuitem = (ToolStripMenuItem)sender;
						// Unchecking the old item also raises CheckedChanged; only the newly
						// chosen item applies its effect.
						if (!menuitem.Checked) return;
						mag.UpdateEffect(((VisionModel.Type)menuitem.Tag).Effect);
					};
				visions.Add(item);
			}
			vision.DropDownItems.AddRange(visions.ToArray());
			// The default filter is picked by index, so the VisionModel order decides it.
			vision.DropDownItems[VisionModel.DefaultType].PerformClick(); // default
		//</vision>
			
			//<options>
			ToolStripMenuItem options = new ToolStripMenuItem("Options");
			ToolStripMenuItem alwaysOnTop = new ToolStripMenuItem("Always on Top");
			alwaysOnTop.CheckedChanged +=
				delegate(object sender, EventArgs e) {
					TopMost = ((ToolStripMenuItem)sender).Checked;
					// The about box follows the form so it is not hidden behind it.
					aboutbox.TopMost = TopMost;
				};
			alwaysOnTop.CheckOnClick = true;
			options.DropDownItems.Add(alwaysOnTop);
		//</options>
			
			//<help>
			ToolStripMenuItem help = new ToolStripMenuItem("Help");
			
			ToolStripMenuItem viewHelp = new ToolStripMenuItem("View Help");
			viewHelp.Click += new EventHandler(openHelpInWebBrowser);
			help.DropDownItems.Add(viewHelp);
			
			ToolStripMenuItem viewAbout = new ToolStripMenuItem("About " + aboutbox.AssemblyTitle);
			viewAbout.Click += (sender, e) => { aboutbox.ShowDialog(); };
			help.DropDownItems.Add(viewAbout);
		//</help>
			
			MenuStripCT menu = new MenuStripCT();
			menu.Items.AddRange(new ToolStripItem[] { mode, vision, options, help });
			menu.Visible = true;
			Controls.Add(menu);
			MainMenuStrip = menu;
		}
		
		void openHelpInWebBrowser(object sender, EventArgs e) {
			String helpFilePath = Path.Combine(Application.StartupPath, "doc", "index.html"); 
			try { Process.Start(helpFilePath); }
			catch (Exception ex) {
				MessageBox.Show(ex.Message, 
				                string.Format(@"{0} Help", aboutbox.AssemblyTitle),
				                MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
		
		/// <summary>
		/// Keeps the width at least MinimumSize.Width, which Mono ignores for an AutoSize form.
		/// </summary>
		protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified) {
			base.SetBoundsCore(x, y, Math.Max(width, MinimumSize.Width), height, specified);
		}
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if( disposing ) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		
		#region Windows Form Designer generated code
		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		void InitializeComponent() {
			this.SuspendLayout();
			// 
			// MainForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(284, 261);
			this.Name = "MainForm";
			this.Text = "Color Demagnifier";
			this.ResumeLayout(false);
		}
		#endregion
	}
	
	class MenuItemGroup {
		public ToolStripMenuItem Choice;
		List<ToolStripMenuItem> group;
		EventHandler choiceChanged;
		public event EventHandler ChoiceChanged {
			add { choiceChanged += value; }
			remove { choiceChanged -= value; }
		}
		
		public MenuItemGroup(params ToolStripMenuItem[] args) {
			group = new List<ToolStripMenuItem>();
			foreach (ToolStripMenuItem arg in args) {
				Add(arg);
			}
		}
		
		public ToolStripMenuItem[] ToArray() {
			return group.ToArray();
		}
		
		public void Add(ToolStripMenuItem elem) {
			group.Add(elem);
			elem.Click += clicked;
		}
		
		void clicked(object sender, EventArgs e) {
			// Clicking the current choice again does nothing and fires no ChoiceChanged; the item
			// stays checked.
			if (sender == Choice) {
				// don't resend same option (would refresh the same image)
				return;
			} else {
				// Only one item in a group is ever checked; the previous choice is cleared before
				// the new one is set, and the listener runs after both.
				if (Choice != null) Choice.CheckState = CheckState.Unchecked;
				Choice = (ToolStripMenuItem)sender;
				// Indeterminate rather than Checked marks the choice; WinForms treats
				// Indeterminate as Checked, so handlers reading Checked (like fullscreen.Checked)
				// still see it, and the item shows a dot instead of a tick.
				Choice.CheckState = CheckState.Indeterminate;
			}
			if (choiceChanged != null) choiceChanged(this, EventArgs.Empty);
		}
	}
}
