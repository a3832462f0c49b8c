/*
 * Scales Windows Forms layout values from a 96-dpi design baseline to the screen DPI, and supplies
 * DPI-dependent sizes for panels, icons, badges and screen checks. The DPI property measures the
 * display DPI once and caches it. GetDPISize multiplies a base size by dpi/96, and the panel
 * helpers and the recursive relocation all go through it. RelocateDPIManually walks a control tree
 * depth-first, matching controls by full type name. It rescales location, size and padding, or
 * only the height of some editors. Through reflection it also adjusts editor buttons, dropdown
 * item heights, tree-list row heights and fixed column widths.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using ObroVik.AddIns.ObdelixControls;

namespace ObroVik.AddIns.Common
{
	[ComVisible(false)]
	public static class DPIUtils
	{
		/// <summary>
		/// Design-time baseline DPI; a dpi equal to it gives a scale factor of 1 in GetDPISize and
		/// GetReversDPISize. It is a public, writable field, so changing it changes every scaled
		/// size.
		/// </summary>
		public static int DPI100 = 96;

        /// <summary>
        /// Cached DPI; zero means not yet measured, which makes the DPI getter measure on its next
        /// read.
        /// </summary>
        private static float dpi = 0;	
		
        /// <summary>
        /// Measured lazily on the first read: a temporary form supplies a Graphics whose DpiX is
        /// the horizontal DPI. The Graphics and form are disposed right after, and later reads
        /// return the cached value.
        /// </summary>
        public static float DPI
		{
			get{
                if (dpi == 0)
                {
                    System.Windows.Forms.Form f = new System.Windows.Forms.Form();
                    System.Drawing.Graphics g = f.CreateGraphics();
                    dpi = g.DpiX;

                    if (g != null)
                        g.Dispose();
                    g = null;

                    f.Dispose();
                    f = null;
                }
                return dpi;
			}
		}

        /// <summary>
        /// 350 design pixels; at 144 dpi GetDPISize turns this into 525.
        /// </summary>
        public static int GetDefaultPanelWidth(int dpi)
        {
            return GetDPISize(350, dpi);
        }

        /// <summary>
        /// At 120 dpi this yields 460 * 1.25 = 575 pixels.
        /// </summary>
        public static int GetMaxPanelWidth(int dpi)
        {
            // The maximum width of a wide mode panel is set to 460 pixels to maximize the space for the panel as large as possible.
            return GetDPISize(460, dpi);
        }

        /// <summary>
        /// Uses the same base of 12 as the left indent, so both sides stay equal at any DPI.
        /// </summary>
        public static int GetDefaultPanelRightIndent(int dpi)
        {
            return GetDPISize(12, dpi);
        }

        public static int GetDefaultPanelLeftIndent(int dpi)
        {
            return GetDPISize(12, dpi);
        }

        /// <summary>
        /// At 144 dpi, 19 * 1.5 = 28.5, which Convert.ToInt32 rounds to 28 because ties go to the
        /// even integer.
        /// </summary>
        public static int GetPanelControlsIndent(int dpi)
        {
            return GetDPISize(19, dpi);
        }

        /// <summary>
        /// Base of 34 design pixels; at 120 dpi this gives 42.5, which rounds to 42.
        /// </summary>
        public static int GetPanelLastControlIndent(int dpi)
        {
            return GetDPISize(34, dpi);
        }

        public static int GetPanelTextToBoxIndent(int dpi)
        {
            return GetDPISize(11, dpi);
        }

        /// <summary>
        /// 24 design pixels; at 192 dpi this doubles to 48.
        /// </summary>
        public static int GetPanelActionButtonIndent(int dpi)
        {
            return GetDPISize(24, dpi);
        }

        public static int GetAutoScrollBottomMargin(int dpi)
        {
            return GetDPISize(6, dpi);
        }

        /// <summary>
        /// 36 design pixels; at 144 dpi this becomes 54.
        /// </summary>
        public static int GetActionButtonMoveHeight(int dpi)
        {
            return GetDPISize(36, dpi);
        }

        public static void SetCurrentThreadDPIContext()
        {
            try
            {
            }
            catch (Exception)
            { }
        }

		/// <summary>
		/// Scales a size measured at 96 dpi to the given dpi; a dpi of zero or less means the
		/// measured screen DPI. Example: base 12 at 120 dpi gives 12 * 1.25 = 15. The float is
		/// rounded by Convert.ToInt32 to the nearest integer, with ties to even.
		/// </summary>
		public static int GetDPISize(int baseSize, int dpi)
		{
            if (dpi <= 0)
                dpi = (int)DPI;
			// The cast to float matters: integer division 120 / 96 would give 1 and drop the
			// scaling.
			float k = baseSize * ((float)dpi / DPI100);
			return Convert.ToInt32(k);
		}

		/// <summary>
		/// Inverse of GetDPISize: converts a size at the given dpi back to 96-dpi units. For
		/// example, 30 at 144 dpi gives 30 * 96 / 144 = 20.
		/// </summary>
		public static int GetReversDPISize(int baseSize, int dpi)
		{
            if (dpi <= 0)
                dpi = (int)DPI;
            float k = baseSize * ((float)DPI100 / dpi);
			return Convert.ToInt32(k);
		}

        /// <summary>
        /// Scales every descendant of parentControl with tree-list adjustments enabled;
        /// parentControl itself keeps its own location and size.
        /// </summary>
        public static void RelocateDPIManually(Control parentControl, bool changeLocationAndSize)
        {
            RelocateDPIManually(parentControl, changeLocationAndSize, true);
        }

        /// <summary>
        /// Starts the recursion with firstControl true, so the root is not resized.
        /// changeLocationAndSize chooses full geometry scaling over height-only scaling of certain
        /// editors, and changeTreeSize turns the tree-list adjustments on.
        /// </summary>
        public static void RelocateDPIManually(Control parentControl, bool changeLocationAndSize, bool changeTreeSize)
        {
            relocateDPI(parentControl, changeLocationAndSize, changeTreeSize, true);
        }
        /// <summary>
        /// Reaches each button through the reflected Count and Item members and sets its width to
        /// two thirds of parentHeight, using integer division. For example, a 25-pixel-high editor
        /// gets 16-pixel buttons. Reflection errors propagate to the caller; relocateDPI calls this
        /// inside a try that swallows them.
        /// </summary>
        public static void RelocateDPIButtons(int parentHeight, object buttons, string parentControlTypeName)
        {
            if (buttons != null)
            {
                int cnt = (int)buttons.GetType().InvokeMember("Count",
                  System.Reflection.BindingFlags.GetProperty, null, buttons, null);
                if (cnt > 0)
                {
                    for (int j = 0; j < cnt; j++)
                    {
                        object curItem = buttons.GetType().InvokeMember("Item",
                                      System.Reflection.BindingFlags.GetProperty, null, buttons, new object[] { j });
                        if (curItem == null)
                            continue;

                        int newWidth = ((parentHeight * 2) / 3);

                        curItem.GetType().InvokeMember("Width",
                                  System.Reflection.BindingFlags.SetProperty, null, curItem, new object[] { newWidth });
                    }
                }
            }
        }

		/// <summary>
		/// Recursive worker, skipped for the root. With changeLocationAndSize it scales geometry,
		/// but leaves expand buttons, ExpandablePanels and their direct children as they are.
		/// Without it, only some editors get a scaled height. Editors then derive dropdown and
		/// button sizes from their current height, and tree lists get row, header and fixed-column
		/// sizes scaled. The walk then continues into the children, except below the listed editor
		/// types and an ExpandablePanel's header.
		/// </summary>
		private static void relocateDPI(Control parentControl, bool changeLocationAndSize, bool changeTreeSize, bool firstControl)
		{
            if (parentControl == null)
                return;

            Type _type = parentControl.GetType();
            // Matching by full type name lets the code handle library types without referencing
            // them. A subclass with a different name does not match.
            string name = _type != null ? _type.FullName : string.Empty;

            // The root passed in by the public overloads is never resized here; only its
            // descendants are.
            if (!firstControl)
            {
                if (changeLocationAndSize)
                {
                    if (name == "ObroVik.AddIns.Templates.CustomControls.ExpandButton")
                    {
                    }
                    else if (parentControl is ExpandablePanel)
                    {
                    }
                    else if (parentControl.Parent != null && parentControl.Parent is ExpandablePanel)
                    {
                    }
                    else
                    {
                        // Position, size and padding are each scaled from their current values, so
                        // running this twice on the same tree scales them twice.
                        parentControl.Location = new Point(GetDPISize(parentControl.Location.X, (int)DPI), GetDPISize(parentControl.Location.Y, (int)DPI));
                        parentControl.Size = new Size(GetDPISize(parentControl.Width, (int)DPI), GetDPISize(parentControl.Height, (int)DPI));
                        parentControl.Padding = new Padding(GetDPISize(parentControl.Padding.Left, (int)DPI), GetDPISize(parentControl.Padding.Top, (int)DPI), GetDPISize(parentControl.Padding.Right, (int)DPI), GetDPISize(parentControl.Padding.Bottom, (int)DPI));
                    }
                }
                else
                {
                    // Without full relocation, these editors only get their height scaled; the
                    // dropdown and button sizing below reads that height.
                    if (name == "DevExpress.XtraEditors.ComboBoxEdit"
                        || name == "DevExpress.XtraEditors.ButtonEdit"
                        || name == "DevExpress.XtraEditors.SpinEdit"
                        || name == "ObroVik.AddIns.XLMergeTables.MtwSelectRangeButtonEdit")
                        parentControl.Height = GetDPISize(parentControl.Height, (int)DPI);
                }

                // Runs after the height change above, so dropdown item heights and button widths
                // follow the already scaled editor height.
                if (name == "DevExpress.XtraEditors.ComboBoxEdit"
                    || name == "DevExpress.XtraEditors.ButtonEdit"
                    || name == "DevExpress.XtraEditors.DateEdit"
                    || name == "DevExpress.XtraEditors.SpinEdit"
                    || name == "DevExpress.XtraEditors.PopupContainerEdit"
                    || name == "DevExpress.XtraEditors.Repository.RepositoryItemComboBox")
                {
                    try
                    {
                        object properties = null, buttons = null;
                        // Any reflection failure, such as a missing member or a failed cast, lands
                        // in the catch below, so one editor cannot stop the walk.
                        properties = _type.InvokeMember("Properties",
                                  System.Reflection.BindingFlags.GetProperty, null, parentControl, null);

                        if (name == "DevExpress.XtraEditors.ComboBoxEdit")
                        {
                            int n1 = (int)properties.GetType().InvokeMember("DropDownItemHeight",
                                  System.Reflection.BindingFlags.GetProperty, null, properties, null);
                            // Dropdown items are made as tall as the editor itself.
                            properties.GetType().InvokeMember("DropDownItemHeight",
                                  System.Reflection.BindingFlags.SetProperty, null, properties,
                                  new object[] { parentControl.Height });
                        }

                        buttons = properties.GetType().InvokeMember("Buttons",
                                  System.Reflection.BindingFlags.GetProperty, null, properties, null);

                        if (buttons != null)
                        {
                            RelocateDPIButtons(parentControl.Height, buttons, name);
                        }

                    }
                    catch (System.Exception)
                    { }
                }
                else if (name == "DevExpress.XtraTreeList.TreeList" || name == "ObroVik.AddIns.xlFindBrokenLinks.CustomDXTreeList" || name == "ObroVik.FuzzyDuplicateFinder.FuzzyFinderTreeList")
				{
                    // Every tree-list change depends on changeTreeSize; the two-argument overload
                    // always passes true.
                    if (changeTreeSize)
					{
						try
						{
							// Row height and column header height are scaled from their current
							// values.
							int n1 = (int)_type.InvokeMember("RowHeight",
								System.Reflection.BindingFlags.GetProperty, null, parentControl, null);
							_type.InvokeMember("RowHeight",
								System.Reflection.BindingFlags.SetProperty, null, parentControl, 
								new object[]{GetDPISize(n1, (int)DPI)});

							int n2 = (int)_type.InvokeMember("ColumnPanelRowHeight",
								System.Reflection.BindingFlags.GetProperty, null, parentControl, null);
							_type.InvokeMember("ColumnPanelRowHeight",
								System.Reflection.BindingFlags.SetProperty, null, parentControl, 
								new object[]{GetDPISize(n2, (int)DPI)});

							object columns = _type.InvokeMember("Columns",
								System.Reflection.BindingFlags.GetProperty, null, parentControl, null);
							if (columns != null)
							{
								int clCnt = (int)columns.GetType().InvokeMember("Count",
									System.Reflection.BindingFlags.GetProperty, null, columns, null);
								if (clCnt > 0)
								{
									for (int j = 0 ; j < clCnt ; j++)
									{
										object curItem = columns.GetType().InvokeMember("Item",
											System.Reflection.BindingFlags.GetProperty, null, columns, new object[]{j});
										if (curItem == null)
											continue;

										object oColumn = curItem.GetType().InvokeMember("OptionsColumn",
											System.Reflection.BindingFlags.GetProperty, null, curItem, null);
										if (oColumn == null)
											continue;
										// Only fixed-width columns are rescaled; other columns
										// keep their width.
										bool fixedWidth = (bool)oColumn.GetType().InvokeMember("FixedWidth",
											System.Reflection.BindingFlags.GetProperty, null, oColumn, null);
										if (!fixedWidth)
											continue;

										int n3 = (int)curItem.GetType().InvokeMember("Width",
											System.Reflection.BindingFlags.GetProperty, null, curItem, null);
										curItem.GetType().InvokeMember("Width",
											System.Reflection.BindingFlags.SetProperty, null, curItem, 
											new object[]{GetDPISize(n3, (int)DPI)});
									}
								}
							}
						}
						catch(System.Exception)
						{}

						// A separate try lets repository items be processed even when column
						// scaling failed.
						try
						{
							object repositoryItems = _type.InvokeMember("RepositoryItems",
								System.Reflection.BindingFlags.GetProperty, null, parentControl, null);
							if (repositoryItems != null)
							{
								int cnt = (int)repositoryItems.GetType().InvokeMember("Count",
									System.Reflection.BindingFlags.GetProperty, null, repositoryItems, null);
								if (cnt > 0)
								{
									for (int j = 0 ; j < cnt ; j++)
									{
										object curItem = repositoryItems.GetType().InvokeMember("Item",
											System.Reflection.BindingFlags.GetProperty, null, repositoryItems, new object[]{j});
										if (curItem == null)
											continue;

										// Only combo box repository items are changed; their
										// dropdown item height is scaled.
										if (curItem.GetType().FullName == "DevExpress.XtraEditors.Repository.RepositoryItemComboBox")
										{
											int n1 = (int)curItem.GetType().InvokeMember("DropDownItemHeight",
												System.Reflection.BindingFlags.GetProperty, null, curItem, null);
											curItem.GetType().InvokeMember("DropDownItemHeight",
												System.Reflection.BindingFlags.SetProperty, null, curItem, 
												new object[]{GetDPISize(n1, (int)DPI)});
										}
									}
								}
							}
						}
						catch(System.Exception)
						{}
					}
				}
			}

			// The children of these controls are not visited. This check also applies to the root.
			if (name == "DevExpress.XtraEditors.ComboBoxEdit"
				|| name == "DevExpress.XtraEditors.ButtonEdit"
				|| name == "DevExpress.XtraEditors.SpinEdit"
				|| name == "AddIns.Templates.CustomControls.SelectRangeButtonEdit"
				|| name == "ObroVik.AddIns.XLMergeTables.SelectRangeButtonEdit"
				|| name == "ObroVik.AddIns.ObdelixControls.CheckBoxHeaderRows")
				return;

            // The children of a control that is the header of its parent ExpandablePanel are not
            // visited.
            if (parentControl.Parent != null && parentControl.Parent is ExpandablePanel)
            {
                if ((parentControl.Parent as ExpandablePanel).PanelHeader == parentControl)
                    return;
            }

			foreach(Control c in parentControl.Controls)
				relocateDPI(c, changeLocationAndSize, changeTreeSize, false);
		}

		/// <summary>
		/// Collects leaf controls only: a control that has children is replaced by its descendants,
		/// so containers never appear. The same list is passed down and returned.
		/// </summary>
		private static List<Control> GetAllControls(Control container, List<Control> list)
		{
			foreach (Control c in container.Controls)
			{
				if (c.Controls.Count > 0)
					list = GetAllControls(c, list);
				else
					list.Add(c);
			}
			return list;
		}

		private static List<Control> getAllControls(Control container)
		{
			return GetAllControls(container, new List<Control>()); 
		}

        /// <summary>
        /// OS major version 5 covers Windows 2000, XP and Server 2003. There, every leaf control
        /// except DevExpress SimpleButton gets a font one size smaller.
        /// </summary>
        public static void DecreaseFontSize4XP(Control container)
        {
            if (Environment.OSVersion.Version.Major == 5)
            {
                List<Control> temp = getAllControls(container);
                temp.ForEach(delegate(Control k)
                {
                    decreaseFont(k);
                });
            }
        }

        /// <summary>
        /// The new font is built from the current size, so repeated calls keep shrinking it, one
        /// unit per call.
        /// </summary>
        private static void decreaseFont(Control k)
        {
            if (k.GetType().FullName != "DevExpress.XtraEditors.SimpleButton")
                k.Font = new Font(k.Font.Name, k.Font.Size - 1);
        }

        /// <summary>
        /// Width of the working area, which excludes the taskbar, on the monitor that
        /// Screen.FromHandle picks for the window; returns 0 when the lookup fails.
        /// </summary>
        public static int GetScreenWidth(IntPtr excelWindowHandle)
        {
            try
            {
                var s = Screen.FromHandle(excelWindowHandle);
                if (s == null)
                    return 0;

                return s.WorkingArea.Width;
            }
            catch (Exception)
            {
            }
            return 0;
        }

        /// <summary>
        /// Height counterpart of GetScreenWidth, with the same fallback of 0.
        /// </summary>
        public static int GetScreenHeight(IntPtr excelWindowHandle)
        {
            try
            {
                var s = Screen.FromHandle(excelWindowHandle);
                if (s == null)
                    return 0;

                return s.WorkingArea.Height;
            }
            catch (Exception)
            {
            }
            return 0;
        }

        /// <summary>
        /// True at 144 dpi (150%) or more when the working area is narrower than 2560 pixels. A
        /// failed screen lookup gives width 0, which also counts as narrow.
        /// </summary>
        public static bool IsShortRibbonTabNames(IntPtr excelWindowHandle)
        {
            if (DPI >= 144 && GetScreenWidth(excelWindowHandle) < 2560)
                return true;

            return false;
        }

        /// <summary>
        /// Takes the icon image closest to a square of the given width and returns it as a bitmap.
        /// The temporary Icon is disposed; the returned bitmap belongs to the caller.
        /// </summary>
        public static Image GetImageFromIcon(Icon icon, int width)
        {
            using (var ico = new Icon(icon, new Size(width, width)))
                return ico.ToBitmap();
        }

        public static Image GetImageFromIcon(Icon icon, Size size)
        {
            using (var ico = new Icon(icon, size))
                return ico.ToBitmap();
        }

        /// <summary>
        /// The thresholds 120, 144, 168 and 192 are 125%, 150%, 175% and 200% of 96. A DPI between
        /// steps uses the lower step, so 130 dpi gives 16.
        /// </summary>
        public static int BadgeSize
        {
            get
            {
                if (DPI >= 192)
                    return 26;
                if (DPI >= 168)
                    return 23;
                if (DPI >= 144)
                    return 19;
                if (DPI >= 120)
                    return 16;
                return 13;
            }
        }

        /// <summary>
        /// Each step is exactly 16 * DPI / 96: 20, 24, 28 and 32.
        /// </summary>
        public static int SmallIconSize
        {
            get
            {
                if (DPI >= 192)
                    return 32;
                if (DPI >= 168)
                    return 28;
                if (DPI >= 144)
                    return 24;
                if (DPI >= 120)
                    return 20;
                return 16;
            }
        }

        /// <summary>
        /// Same steps on a 32-pixel base: 40, 48, 56 and 64.
        /// </summary>
        public static int RibbonBigconSize
        {
            get
            {
                if (DPI >= 192)
                    return 64;
                if (DPI >= 168)
                    return 56;
                if (DPI >= 144)
                    return 48;
                if (DPI >= 120)
                    return 40;
                return 32;
            }
        }

        /// <summary>
        /// The virtual screen spans all monitors and its origin can be negative. Both bounds are
        /// inclusive, so x equal to VirtualScreen.X + Width returns true.
        /// </summary>
        public static bool InVirtualScreen(int x, int y)
        {
            bool x1 = (SystemInformation.VirtualScreen.X <= x && x <= (SystemInformation.VirtualScreen.X + SystemInformation.VirtualScreen.Width));
            bool y1 = (SystemInformation.VirtualScreen.Y <= y && y <= (SystemInformation.VirtualScreen.Y + SystemInformation.VirtualScreen.Height));

            return x1 && y1;
        }
	}
}
