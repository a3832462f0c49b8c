/*
 * Holds one style object per kind of control and keeps a single shared set, read from an embedded
 * JSON resource the first time Instance is read. The constructor gives each style a back-reference
 * to this set and a function that builds its preview controls. Json.NET runs that public
 * constructor when Deserialize parses text, so every style already has its preview function and
 * default values before the JSON values are applied. Serialize writes the set as indented JSON
 * that Deserialize can read back. Code in the same assembly can replace the shared set through the
 * internal setter of Instance.
 */
using System.ComponentModel;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;

namespace ObroVik.AddIns.Styles
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class StyleSet
    {
        /// <summary>
        /// The set that Instance returns. It is null until the first read loads the resource or the
        /// internal setter assigns a set.
        /// </summary>
        private static StyleSet instance = null;

        /// <summary>
        /// Kept out of property browsers, so an editor showing a StyleSet does not list the shared
        /// set as if it were one of its styles.
        /// </summary>
        [Browsable(false)]
        public static StyleSet Instance
        {
            get
            {
                // Lazy load: the resource is opened only while no set is cached. This happens on
                // the first read, or on a read after the setter stored null. Later reads reuse the
                // parsed set.
                if (instance == null)
                {
                    string content = null;
                    Assembly assembly = Assembly.GetExecutingAssembly();
                    // The name must match the embedded resource exactly. The two using blocks
                    // close the reader and the stream once the full text has been read.
                    using (Stream stream = assembly.GetManifestResourceStream("RenleTec.ExcelTemplates.Styles.styles.json"))
                    using (StreamReader reader = new StreamReader(stream))
                        content = reader.ReadToEnd();

                    if (content != null)
                        instance = Deserialize(content);
                }
                return instance;
            }
            // Lets code in this assembly swap the shared set. The next read returns the assigned
            // set without opening the resource.
            internal set => instance = value;
        }

        public DefaultStyle Default { get; set; }

        public PanelStyle GrayPanel { get; set; }

        public PanelStyle WhitePanel { get; set; }

        public LabelStyle Label { get; set; }

        public LabelStyle TitleLabel { get; set; }

        public LabelStyle BoldTitleLabel { get; set; }

        public LabelStyle BlueTitleLabel { get; set; }

        public LabelStyle BoldLabel { get; set; }

        public LabelStyle DescriptionLabel { get; set; }

        public LinkLabelStyle LinkLabel { get; set; }

        public LinkLabelStyle TitleLinkLabel { get; set; }

        public ButtonStyle Button { get; set; }

        public ButtonStyle ToolbarButton { get; set; }

        public ButtonStyle AcceptButton { get; set; }

        public ButtonStyle PreviewButton { get; set; }

        public CheckBoxStyle CheckBox { get; set; }

        public RadioButtonStyle RadioButton { get; set; }

        public TextBoxStyle TextBox { get; set; }

        public TextBoxStyle TextBoxError { get; set; }

        public ComboBoxItemStyle ComboBoxItem { get; set; }

        public SpinnerStyle Spinner { get; set; }

        public LineSeparatorStyle LineSeparator { get; set; }

        public ContextMenuStyle ContextMenu { get; set; }

        public ContextMenuItemStyle ContextMenuItem { get; set; }

        public ContextMenuGroupStyle ContextMenuGroup { get; set; }

        public ContextMenuSeparatorStyle ContextMenuSeparator { get; set; }

        public TooltipStyle Tooltip { get; set; }

        public ExpandablePanelStyle ExpandablePanel { get; set; }

        public TabStyle Tab { get; set; }

        public TabHeaderStyle TabHeader { get; set; }

        public TabStyle LightTab { get; set; }

        public TabHeaderStyle LightTabHeader { get; set; }

        public TableStyle Table { get; set; }

        public TableHeaderStyle TableHeader { get; set; }

        public TableRowStyle TableRow { get; set; }

        public StyleSet()
        {
            // Default is the only style here built without a preview function. Every other style
            // below gets a builder method.
            Default = new DefaultStyle(this, null);

            // Each style gets this set as its parent and a method group that builds its preview
            // controls. Some styles share a builder: the four context-menu styles, each tab/header
            // pair, and the three table styles.
            GrayPanel = new PanelStyle(this, ObdelixControls.Panel.GetPanelPreviewControls);
            WhitePanel = new PanelStyle(this, ObdelixControls.Panel.GetWhitePanelPreviewControls);

            Label = new LabelStyle(this, ObdelixControls.Label.GetLabelPreviewControls);
            TitleLabel = new LabelStyle(this, ObdelixControls.Label.GetTitleLabelPreviewControls);
            BoldTitleLabel = new LabelStyle(this, ObdelixControls.Label.GetBoldTitleLabelPreviewControls);
            BoldLabel = new LabelStyle(this, ObdelixControls.Label.GetBoldLabelPreviewControls);
            BlueTitleLabel = new LabelStyle(this, ObdelixControls.Label.GetBlueTitleLabelPreviewControls);
            DescriptionLabel = new LabelStyle(this, ObdelixControls.Label.GetDescriptionLabelPreviewControls);

            LinkLabel = new LinkLabelStyle(this, ObdelixControls.LinkLabel.GetLinkLabelPreviewControls);
            TitleLinkLabel = new LinkLabelStyle(this, ObdelixControls.LinkLabel.GetTitleLinkLabelPreviewControls);

            Button = new ButtonStyle(this, ObdelixControls.Button.GetButtonPreviewConrols);
            ToolbarButton = new ButtonStyle(this, ObdelixControls.Button.GetToolbarButtonPreviewControls);
            AcceptButton = new ButtonStyle(this, ObdelixControls.Button.GetAcceptButtonPreviewControls);
            PreviewButton = new ButtonStyle(this, ObdelixControls.Button.GetPreviewButtonPreviewControls);

            CheckBox = new CheckBoxStyle(this, ObdelixControls.CheckBox.GetPreviewControls);

            RadioButton = new RadioButtonStyle(this, ObdelixControls.RadioButton.GetPreviewControls);

            TextBox = new TextBoxStyle(this, ObdelixControls.TextBox.GetTextBoxPreviewControls);
            TextBoxError = new TextBoxStyle(this, ObdelixControls.TextBox.GetTextBoxErrorPreviewControls);
            // ComboBoxItem takes its preview from the text-box builder group, not from a builder
            // of its own.
            ComboBoxItem = new ComboBoxItemStyle(this, ObdelixControls.TextBox.GetComboBoxItemPreviewControls);

            Spinner = new SpinnerStyle(this, ObdelixControls.Spinner.GetPreviewControls);

            ContextMenu = new ContextMenuStyle(this, ObdelixControls.ContextMenu.GetPreviewControls);
            ContextMenuItem = new ContextMenuItemStyle(this, ObdelixControls.ContextMenu.GetPreviewControls);
            ContextMenuGroup = new ContextMenuGroupStyle(this, ObdelixControls.ContextMenu.GetPreviewControls);
            ContextMenuSeparator = new ContextMenuSeparatorStyle(this, ObdelixControls.ContextMenu.GetPreviewControls);

            LineSeparator = new LineSeparatorStyle(this, ObdelixControls.LineSeparator.GetPreviewControls);

            Tooltip = new TooltipStyle(this, ObdelixControls.Tooltip.GetPreviewControls);

            ExpandablePanel = new ExpandablePanelStyle(this, ObdelixControls.ExpandablePanel.GetPreviewControls);

            Tab = new TabStyle(this, ObdelixControls.TabControl.GetDefaultPreviewControls);
            TabHeader = new TabHeaderStyle(this, ObdelixControls.TabControl.GetDefaultPreviewControls);

            LightTab = new TabStyle(this, ObdelixControls.TabControl.GetLightPreviewControls);
            LightTabHeader = new TabHeaderStyle(this, ObdelixControls.TabControl.GetLightPreviewControls);

            Table = new TableStyle(this, ObdelixControls.Table.GetPreviewControls);
            TableHeader = new TableHeaderStyle(this, ObdelixControls.Table.GetPreviewControls);
            TableRow = new TableRowStyle(this, ObdelixControls.Table.GetPreviewControls);
        }

        /// <summary>
        /// Json.NET creates the result through the parameterless constructor. With its default
        /// object-creation handling, it fills existing non-null style objects in place rather than
        /// replacing them, which keeps the preview builders assigned above.
        /// </summary>
        public static StyleSet Deserialize(string value)
        {
            return JsonConvert.DeserializeObject<StyleSet>(value);
        }

        /// <summary>
        /// Writes the public properties, minus those marked JsonIgnore, as indented JSON. This is
        /// the shape that Deserialize and the embedded resource use.
        /// </summary>
        public string Serialize()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }
    }
}
