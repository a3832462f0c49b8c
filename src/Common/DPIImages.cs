/*
 * Picks the skin name and image resources that suit the current screen DPI, read from
 * DPIUtils.DPI. Most properties walk a descending ladder of DPI bounds, such as 192, 168, 144 and
 * 120, and return the first asset whose bound the DPI meets, or a 96 variant if none is met. The
 * others pass an icon resource and a size taken from DPIUtils to DPIUtils.GetImageFromIcon, so
 * their size is decided there rather than by a ladder here. Nothing is cached in this class: every
 * getter reads DPIUtils.DPI again on each access, so a caller gets the tier for the value current
 * at that moment. The nested Excel class applies the same ladder to the ImagesExcel resources.
 */
namespace ObroVik.AddIns.Common
{
    using ObroVik.AddIns.Templates;
    using System.Drawing;

    /// <summary>
    /// ComVisible(false) keeps the class out of the COM type library, so COM clients of the
    /// assembly cannot see it even though it is public.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class DPIImages
    {
        /// <summary>
        /// The skin name uses the same descending bounds as the images but has no 168 step, so a
        /// DPI of 168 passes the 144 test and yields "Blue_144". Any value under 120, including
        /// zero or a negative reading, falls through to "Blue_buttons".
        /// </summary>
        static public string SkinName
        {
            get
            {
                // Each test is only a lower bound, so the highest bound has to come first. If the
                // 120 test ran first, a 192 DPI screen would stop there and get "Blue_120".
                if (DPIUtils.DPI >= 192f) return "Blue_192";
                if (DPIUtils.DPI >= 144f) return "Blue_144";
                if (DPIUtils.DPI >= 120f) return "Blue_120";
                return "Blue_buttons";
            }
        }

        /// <summary>
        /// The badge takes its size from DPIUtils.BadgeSize, unlike the icon-based members below,
        /// which all pass SmallIconSize. Its size can therefore change independently of theirs.
        /// </summary>
        static public Image Badge { get { return DPIUtils.GetImageFromIcon(Images.badge_btn_key_all_16_32, DPIUtils.BadgeSize); } }

        /// <summary>
        /// Icon-based members like this one have no DPI ladder of their own. The size is whatever
        /// DPIUtils.SmallIconSize gives, and DPIUtils.GetImageFromIcon is called again on every
        /// read.
        /// </summary>
        static public Image Help { get { return DPIUtils.GetImageFromIcon(Images.btn_help_all_16_32, DPIUtils.SmallIconSize); } }

        /// <summary>
        /// F1 and F1Vivid use two different icon resources at the same size, so a caller that
        /// switches between them keeps the same image size.
        /// </summary>
        static public Image F1 { get { return DPIUtils.GetImageFromIcon(Images.icon_to_help_page_normal, DPIUtils.SmallIconSize); } }

        static public Image F1Vivid { get { return DPIUtils.GetImageFromIcon(Images.icon_to_help_page_vivid, DPIUtils.SmallIconSize); } }

        static public Image Info { get { return DPIUtils.GetImageFromIcon(Images.btn_info_all_16_32, DPIUtils.SmallIconSize); } }

        static public Image ClearImage { get { return DPIUtils.GetImageFromIcon(Images.empty_btn_all_16_32, DPIUtils.SmallIconSize); } }

        static public Image Key { get { return DPIUtils.GetImageFromIcon(Images.btn_key_all_16_32, DPIUtils.SmallIconSize); } }

        /// <summary>
        /// KeyGray uses the same size rule as Key, so either one can stand in for the other in a
        /// control without resizing it.
        /// </summary>
        static public Image KeyGray { get { return DPIUtils.GetImageFromIcon(Images.btn_key_gray_all_16_32, DPIUtils.SmallIconSize); } }

        static public Image Mail { get { return DPIUtils.GetImageFromIcon(Images.btn_mail_all_16_32, DPIUtils.SmallIconSize); } }

        /// <summary>
        /// There are five tiers here, with a 168 step between 144 and 192. For example, DPI 175
        /// fails the 192 test, meets 168 and returns btn_options_168, while DPI 110 falls through
        /// to btn_options_96.
        /// </summary>
        static public Image Options
        {
            get
            {
                if (DPIUtils.DPI >= 192f) return Images.btn_options_192;
                if (DPIUtils.DPI >= 168f) return Images.btn_options_168;
                if (DPIUtils.DPI >= 144f) return Images.btn_options_144;
                if (DPIUtils.DPI >= 120f) return Images.btn_options_120;
                return Images.btn_options_96;
            }
        }

        static public Image Bell { get { return DPIUtils.GetImageFromIcon(Images.btn_bell_all_16_32, DPIUtils.SmallIconSize); } }
        /// <summary>
        /// There are four tiers and no 168 step, so 168 DPI (175% of 96) gets close_144. Exactly
        /// 120 counts as the 120 tier because the tests use &gt;=.
        /// </summary>
        static public Image Close
        {
            get
            {
                if (DPIUtils.DPI >= 192f) return Images.close_192;
                if (DPIUtils.DPI >= 144f) return Images.close_144;
                if (DPIUtils.DPI >= 120f) return Images.close_120;
                return Images.close_96;
            }
        }
        /// <summary>
        /// This is the same four-tier ladder as Close. A fractional reading such as 143.9 still
        /// gets grip_120, because the 144 bound is not met.
        /// </summary>
        static public Image Grip
        {
            get
            {
                if (DPIUtils.DPI >= 192f) return Images.grip_192;
                if (DPIUtils.DPI >= 144f) return Images.grip_144;
                if (DPIUtils.DPI >= 120f) return Images.grip_120;
                return Images.grip_96;
            }
        }
        /// <summary>
        /// The largest tier here is 144, so at 168 or 192 DPI this property still returns
        /// help_big_orange_144.
        /// </summary>
        static public Image HelpBig
        {
            get
            {
                if (DPIUtils.DPI >= 144f) return Images.help_big_orange_144;
                if (DPIUtils.DPI >= 120f) return Images.help_big_orange_120;
                return Images.help_big_orange_96;
            }
        }
        /// <summary>
        /// Like HelpBig, this has three tiers only. HelpSmallBlue below adds a 192 step, so at 192
        /// DPI and above the orange and blue small help images come from different tiers.
        /// </summary>
        static public Image HelpSmall
        {
            get
            {
                if (DPIUtils.DPI >= 144f) return Images.help_small_orange_144;
                if (DPIUtils.DPI >= 120f) return Images.help_small_orange_120;
                return Images.help_small_orange_96;
            }
        }
        static public Image HelpSmallBlue
        {
            get
            {
                if (DPIUtils.DPI >= 192f) return Images.help_small_blue_192;
                if (DPIUtils.DPI >= 144f) return Images.help_small_blue_144;
                if (DPIUtils.DPI >= 120f) return Images.help_small_blue_120;
                return Images.help_small_blue_96;
            }
        }
        /// <summary>
        /// Informer, Question, Error and Warning share one five-tier ladder (192, 168, 144, 120,
        /// then 96), so these four images always switch tier at the same DPI values.
        /// </summary>
        static public Image Informer
        {
            get
            {
                if (DPIUtils.DPI >= 192f) return Images.mb_information_192;
                if (DPIUtils.DPI >= 168f) return Images.mb_information_168;
                if (DPIUtils.DPI >= 144f) return Images.mb_information_144;
                if (DPIUtils.DPI >= 120f) return Images.mb_information_120;
                return Images.mb_information_96;
            }
        }
        static public Image Question
        {
            get
            {
                if (DPIUtils.DPI >= 192f) return Images.mb_question_192;
                if (DPIUtils.DPI >= 168f) return Images.mb_question_168;
                if (DPIUtils.DPI >= 144f) return Images.mb_question_144;
                if (DPIUtils.DPI >= 120f) return Images.mb_question_120;
                return Images.mb_question_96;
            }
        }
        static public Image Error
        {
            get
            {
                if (DPIUtils.DPI >= 192f) return Images.mb_error_192;
                if (DPIUtils.DPI >= 168f) return Images.mb_error_168;
                if (DPIUtils.DPI >= 144f) return Images.mb_error_144;
                if (DPIUtils.DPI >= 120f) return Images.mb_error_120;
                return Images.mb_error_96;
            }
        }
        static public Image Warning
        {
            get
            {
                if (DPIUtils.DPI >= 192f) return Images.mb_warning_192;
                if (DPIUtils.DPI >= 168f) return Images.mb_warning_168;
                if (DPIUtils.DPI >= 144f) return Images.mb_warning_144;
                if (DPIUtils.DPI >= 120f) return Images.mb_warning_120;
                return Images.mb_warning_96;
            }
        }
        static public Image Match
        {
            get
            {
                if (DPIUtils.DPI >= 192f) return Images.match_192;
                if (DPIUtils.DPI >= 144f) return Images.match_144;
                if (DPIUtils.DPI >= 120f) return Images.match_120;
                return Images.match_96;
            }
        }
        /// <summary>
        /// There are four tiers: at 192 and above it returns plus_196, then 144, 120 and the 96
        /// fallback.
        /// </summary>
        static public Image Append
        {
            get
            {
                if (DPIUtils.DPI >= 192f) return Images.plus_196;
                if (DPIUtils.DPI >= 144f) return Images.plus_144;
                if (DPIUtils.DPI >= 120f) return Images.plus_120;
                return Images.plus_96;
            }
        }
        /// <summary>
        /// TipSmallGray and TipSmallOrange stop at 144, while TipSmallBlue goes up to 192. At 192
        /// DPI the gray and orange tips return their 144 assets and the blue tip returns tip_192.
        /// </summary>
        static public Image TipSmallGray
        {
            get
            {
                if (DPIUtils.DPI >= 144f) return Images.tip_small_gray_144;
                if (DPIUtils.DPI >= 120f) return Images.tip_small_gray_120;
                return Images.tip_small_gray_96;
            }
        }
        static public Image TipSmallOrange
        {
            get
            {
                if (DPIUtils.DPI >= 144f) return Images.tip_small_orange_144;
                if (DPIUtils.DPI >= 120f) return Images.tip_small_orange_120;
                return Images.tip_small_orange_96;
            }
        }
        static public Image TipSmallBlue
        {
            get
            {
                if (DPIUtils.DPI >= 192f) return Images.tip_192;
                if (DPIUtils.DPI >= 144f) return Images.tip_144;
                if (DPIUtils.DPI >= 120f) return Images.tip_120;
                return Images.tip_96;
            }
        }
        static public Image Update
        {
            get
            {
                if (DPIUtils.DPI >= 192f) return Images.update_192;
                if (DPIUtils.DPI >= 144f) return Images.update_144;
                if (DPIUtils.DPI >= 120f) return Images.update_120;
                return Images.update_96;
            }
        }
        /// <summary>
        /// The asset suffixes here run 16, 20, 24, 28 and 32 instead of 96 to 192, and each one
        /// equals 16 × bound / 96. For example, the 144 bound gives 16 × 144 / 96 = 24, so DPI 150
        /// returns autoselect_24, and anything under 120 returns autoselect_16.
        /// </summary>
        static public Image ExpandRange
        {
            get
            {
                if (DPIUtils.DPI >= 192f) return Images.autoselect_32;
                if (DPIUtils.DPI >= 168f) return Images.autoselect_28;
                if (DPIUtils.DPI >= 144f) return Images.autoselect_24;
                if (DPIUtils.DPI >= 120f) return Images.autoselect_20;
                return Images.autoselect_16;
            }
        }
        /// <summary>
        /// This uses the same five bounds and the same suffix series as ExpandRange, so the two
        /// images change tier together. At DPI 168, for example, the results are select_range_28
        /// and autoselect_28.
        /// </summary>
        static public Image SelectRange
        {
            get
            {
                if (DPIUtils.DPI >= 192f) return Images.select_range_32;
                if (DPIUtils.DPI >= 168f) return Images.select_range_28;
                if (DPIUtils.DPI >= 144f) return Images.select_range_24;
                if (DPIUtils.DPI >= 120f) return Images.select_range_20;
                return Images.select_range_16;
            }
        }
        /// <summary>
        /// GroupCloseButton and GroupOpenButton share one four-tier ladder, so a control that swaps
        /// between them gets the same tier for both at any DPI.
        /// </summary>
        static public Image GroupCloseButton
        {
            get
            {
                if (DPIUtils.DPI >= 192f) return Images.group_close_btn_192;
                if (DPIUtils.DPI >= 144f) return Images.group_close_btn_144;
                if (DPIUtils.DPI >= 120f) return Images.group_close_btn_120;
                return Images.group_close_btn_96;
            }
        }
        static public Image GroupOpenButton
        {
            get
            {
                if (DPIUtils.DPI >= 192f) return Images.group_open_btn_192;
                if (DPIUtils.DPI >= 144f) return Images.group_open_btn_144;
                if (DPIUtils.DPI >= 120f) return Images.group_open_btn_120;
                return Images.group_open_btn_96;
            }
        }
        /// <summary>
        /// This is the only ladder here that goes above 192, with eight tiers whose suffix is the
        /// bound as a percentage of 96: 336 → 350, 288 → 300, 240 → 250, 192 → 200, 168 → 175, 144
        /// → 150, 120 → 125, and below 120 → 100. For example, DPI 250 fails 288, meets 240 and
        /// returns logo_footer_250.
        /// </summary>
        static public Image Logo
        {
            get
            {
                // A new tier must go in at its place in descending order. Placed lower down, it
                // would never be reached, because a smaller bound above it would already have
                // matched.
                if (DPIUtils.DPI >= 336f) return Images.logo_footer_350;
                if (DPIUtils.DPI >= 288f) return Images.logo_footer_300;
                if (DPIUtils.DPI >= 240f) return Images.logo_footer_250;
                if (DPIUtils.DPI >= 192f) return Images.logo_footer_200;
                if (DPIUtils.DPI >= 168f) return Images.logo_footer_175;
                if (DPIUtils.DPI >= 144f) return Images.logo_footer_150;
                if (DPIUtils.DPI >= 120f) return Images.logo_footer_125;
                return Images.logo_footer_100;
            }
        }
        static public Image Reverse
        {
            get
            {
                if (DPIUtils.DPI >= 192f) return Images.reverse_192;
                if (DPIUtils.DPI >= 144f) return Images.reverse_144;
                if (DPIUtils.DPI >= 120f) return Images.reverse_120;
                return Images.reverse_96;
            }
        }
        /// <summary>
        /// The ten fbl_ members use the four-tier ladder without a 168 step, so any of them shown
        /// together resolve to the same tier.
        /// </summary>
        static public Image fbl_brokenlink
        {
            get
            {
                if (DPIUtils.DPI >= 192f) return Images.fbl_brokenlink_192;
                if (DPIUtils.DPI >= 144f) return Images.fbl_brokenlink_144;
                if (DPIUtils.DPI >= 120f) return Images.fbl_brokenlink_120;
                return Images.fbl_brokenlink_96;
            }
        }
        static public Image fbl_folder
        {
            get
            {
                if (DPIUtils.DPI >= 192f) return Images.fbl_folder_192;
                if (DPIUtils.DPI >= 144f) return Images.fbl_folder_144;
                if (DPIUtils.DPI >= 120f) return Images.fbl_folder_120;
                return Images.fbl_folder_96;
            }
        }
        static public Image fbl_workbook
        {
            get
            {
                if (DPIUtils.DPI >= 192f) return Images.fbl_workbook_192;
                if (DPIUtils.DPI >= 144f) return Images.fbl_workbook_144;
                if (DPIUtils.DPI >= 120f) return Images.fbl_workbook_120;
                return Images.fbl_workbook_96;
            }
        }
        /// <summary>
        /// The property name and the resource prefix differ: fbl_tree_buttons returns the fbl_btns_
        /// assets.
        /// </summary>
        static public Image fbl_tree_buttons
        {
            get
            {
                if (DPIUtils.DPI >= 192f) return Images.fbl_btns_192;
                if (DPIUtils.DPI >= 144f) return Images.fbl_btns_144;
                if (DPIUtils.DPI >= 120f) return Images.fbl_btns_120;
                return Images.fbl_btns_96;
            }
        }
        static public Image fbl_cd
        {
            get
            {
                if (DPIUtils.DPI >= 192f) return Images.fbl_cd_192;
                if (DPIUtils.DPI >= 144f) return Images.fbl_cd_144;
                if (DPIUtils.DPI >= 120f) return Images.fbl_cd_120;
                return Images.fbl_cd_96;
            }
        }
        static public Image fbl_computer
        {
            get
            {
                if (DPIUtils.DPI >= 192f) return Images.fbl_computer_192;
                if (DPIUtils.DPI >= 144f) return Images.fbl_computer_144;
                if (DPIUtils.DPI >= 120f) return Images.fbl_computer_120;
                return Images.fbl_computer_96;
            }
        }
        static public Image fbl_local
        {
            get
            {
                if (DPIUtils.DPI >= 192f) return Images.fbl_local_192;
                if (DPIUtils.DPI >= 144f) return Images.fbl_local_144;
                if (DPIUtils.DPI >= 120f) return Images.fbl_local_120;
                return Images.fbl_local_96;
            }
        }
        static public Image fbl_network
        {
            get
            {
                if (DPIUtils.DPI >= 192f) return Images.fbl_network_192;
                if (DPIUtils.DPI >= 144f) return Images.fbl_network_144;
                if (DPIUtils.DPI >= 120f) return Images.fbl_network_120;
                return Images.fbl_network_96;
            }
        }
        static public Image fbl_networkdrive
        {
            get
            {
                if (DPIUtils.DPI >= 192f) return Images.fbl_networkdrive_192;
                if (DPIUtils.DPI >= 144f) return Images.fbl_networkdrive_144;
                if (DPIUtils.DPI >= 120f) return Images.fbl_networkdrive_120;
                return Images.fbl_networkdrive_96;
            }
        }
        static public Image fbl_removable
        {
            get
            {
                if (DPIUtils.DPI >= 192f) return Images.fbl_removable_192;
                if (DPIUtils.DPI >= 144f) return Images.fbl_removable_144;
                if (DPIUtils.DPI >= 120f) return Images.fbl_removable_120;
                return Images.fbl_removable_96;
            }
        }
        /// <summary>
        /// This returns the fuzzy_table_checks_ assets under the fdf_check name, with the same four
        /// tiers as the fbl_ members.
        /// </summary>
        static public Image fdf_check
        {
            get
            {
                if (DPIUtils.DPI >= 192f) return Images.fuzzy_table_checks_192;
                if (DPIUtils.DPI >= 144f) return Images.fuzzy_table_checks_144;
                if (DPIUtils.DPI >= 120f) return Images.fuzzy_table_checks_120;
                return Images.fuzzy_table_checks_96;
            }
        }
        /// <summary>
        /// The lowercase members from worksheet through dialogbox are icon-based and sized by
        /// SmallIconSize. They change size together with the other small icons rather than by a
        /// ladder of their own.
        /// </summary>
        static public Image worksheet { get { return DPIUtils.GetImageFromIcon(Images.worksheet_all_16_32, DPIUtils.SmallIconSize); } }

        static public Image workbook { get { return DPIUtils.GetImageFromIcon(Images.workbook_all_16_32, DPIUtils.SmallIconSize); } }

        static public Image chart { get { return DPIUtils.GetImageFromIcon(Images.chart_all_16_32, DPIUtils.SmallIconSize); } }

        static public Image macros { get { return DPIUtils.GetImageFromIcon(Images.macros_all_16_32, DPIUtils.SmallIconSize); } }

        static public Image xtemplate { get { return DPIUtils.GetImageFromIcon(Images.xtemplate_all_16_32, DPIUtils.SmallIconSize); } }

        static public Image dialogbox { get { return DPIUtils.GetImageFromIcon(Images.dialogbox_all_16_32, DPIUtils.SmallIconSize); } }

        /// <summary>
        /// There are four tiers and no 168 step, so any DPI from 144 up to just under 192 returns
        /// arrow_right_144.
        /// </summary>
        static public Image arrow_right
        {
            get
            {
                if (DPIUtils.DPI >= 192f) return Images.arrow_right_192;
                if (DPIUtils.DPI >= 144f) return Images.arrow_right_144;
                if (DPIUtils.DPI >= 120f) return Images.arrow_right_120;
                return Images.arrow_right_96;
            }
        }
        /// <summary>
        /// Each of the eleven wm_ members passes SmallIconSize, so a set of them shown side by side
        /// shares one image size.
        /// </summary>
        static public Image wm_pagesetup { get { return DPIUtils.GetImageFromIcon(Images.wm_pagesetup_all_16_32, DPIUtils.SmallIconSize); } }

        static public Image wm_print { get { return DPIUtils.GetImageFromIcon(Images.wm_print_all_16_32, DPIUtils.SmallIconSize); } }

        static public Image wm_sortza { get { return DPIUtils.GetImageFromIcon(Images.wm_sortza_all_16_32, DPIUtils.SmallIconSize); } }

        static public Image wm_sortaz { get { return DPIUtils.GetImageFromIcon(Images.wm_sortaz_all_16_32, DPIUtils.SmallIconSize); } }

        static public Image wm_search { get { return DPIUtils.GetImageFromIcon(Images.wm_search_all_16_32, DPIUtils.SmallIconSize); } }

        static public Image wm_save { get { return DPIUtils.GetImageFromIcon(Images.wm_save_all_16_32, DPIUtils.SmallIconSize); } }

        static public Image wm_saveas { get { return DPIUtils.GetImageFromIcon(Images.wm_saveas_all_16_32, DPIUtils.SmallIconSize); } }

        static public Image wm_rename { get { return DPIUtils.GetImageFromIcon(Images.wm_rename_all_16_32, DPIUtils.SmallIconSize); } }

        static public Image wm_open { get { return DPIUtils.GetImageFromIcon(Images.wm_open_all_16_32, DPIUtils.SmallIconSize); } }

        static public Image wm_new { get { return DPIUtils.GetImageFromIcon(Images.wm_new_all_16_32, DPIUtils.SmallIconSize); } }

        static public Image wm_delete { get { return DPIUtils.GetImageFromIcon(Images.wm_delete_all_16_32, DPIUtils.SmallIconSize); } }

        /// <summary>
        /// There are four tiers, and any DPI below 120 returns eyedropper_96.
        /// </summary>
        static public Image Eyedropper
        {
            get
            {
                if (DPIUtils.DPI >= 192f) return Images.eyedropper_192;
                if (DPIUtils.DPI >= 144f) return Images.eyedropper_144;
                if (DPIUtils.DPI >= 120f) return Images.eyedropper_120;
                return Images.eyedropper_96;
            }
        }
        static public Image Home { get { return DPIUtils.GetImageFromIcon(Images.btn_home_all_16_32, DPIUtils.SmallIconSize); } }

        /// <summary>
        /// This is separate from ExpandRange: it reads the expand_ assets with DPI-based suffixes,
        /// not the autoselect_ series.
        /// </summary>
        static public Image Expand
        {
            get
            {
                if (DPIUtils.DPI >= 192f) return Images.expand_192;
                if (DPIUtils.DPI >= 144f) return Images.expand_144;
                if (DPIUtils.DPI >= 120f) return Images.expand_120;
                return Images.expand_96;
            }
        }
        static public Image exCheckbox
        {
            get
            {
                if (DPIUtils.DPI >= 192f) return Images.exCheckbox_192;
                if (DPIUtils.DPI >= 144f) return Images.exCheckbox_144;
                if (DPIUtils.DPI >= 120f) return Images.exCheckbox_120;
                return Images.exCheckbox_96;
            }
        }
        /// <summary>
        /// This returns the info_small_blue_ assets under the BackupWarning name, with bounds of
        /// 192, 144 and 120 and a 96 fallback.
        /// </summary>
        static public Image BackupWarning
        {
            get
            {
                if (DPIUtils.DPI >= 192f) return Images.info_small_blue_192;
                if (DPIUtils.DPI >= 144f) return Images.info_small_blue_144;
                if (DPIUtils.DPI >= 120f) return Images.info_small_blue_120;
                return Images.info_small_blue_96;
            }
        }
        /// <summary>
        /// AboutExcelCollection and TrialExcelCollection share one four-tier ladder, so both switch
        /// at the same DPI values.
        /// </summary>
        static public Image AboutExcelCollection
        {
            get
            {
                if (DPIUtils.DPI >= 192f) return Images.us_about_img_192;
                if (DPIUtils.DPI >= 144f) return Images.us_about_img_144;
                if (DPIUtils.DPI >= 120f) return Images.us_about_img_120;
                return Images.us_about_img_96;
            }
        }
        static public Image TrialExcelCollection
        {
            get
            {
                if (DPIUtils.DPI >= 192f) return Images.us_trial_img_192;
                if (DPIUtils.DPI >= 144f) return Images.us_trial_img_144;
                if (DPIUtils.DPI >= 120f) return Images.us_trial_img_120;
                return Images.us_trial_img_96;
            }
        }

        /// <summary>
        /// There are five tiers. For example, DPI 180 fails 192, meets 168 and returns
        /// more_colors_168.
        /// </summary>
        static public Image MoreColors
        {
            get
            {
                if (DPIUtils.DPI >= 192f) return Images.more_colors_192;
                if (DPIUtils.DPI >= 168f) return Images.more_colors_168;
                if (DPIUtils.DPI >= 144f) return Images.more_colors_144;
                if (DPIUtils.DPI >= 120f) return Images.more_colors_120;
                return Images.more_colors_96;
            }
        }
        /// <summary>
        /// The resource names start with an underscore (_3dots_) because a C# identifier cannot
        /// begin with a digit.
        /// </summary>
        static public Image Dots3
        {
            get
            {
                if (DPIUtils.DPI >= 192f) return Images._3dots_192;
                if (DPIUtils.DPI >= 144f) return Images._3dots_144;
                if (DPIUtils.DPI >= 120f) return Images._3dots_120;
                return Images._3dots_96;
            }
        }
        /// <summary>
        /// SuccessActivation, ImageActivation and InfoActivation share one five-tier ladder, so all
        /// three switch tier at the same DPI values.
        /// </summary>
        static public Image SuccessActivation
        {
            get
            {
                if (DPIUtils.DPI >= 192f) return Images.success_activate_192;
                if (DPIUtils.DPI >= 168f) return Images.success_activate_168;
                if (DPIUtils.DPI >= 144f) return Images.success_activate_144;
                if (DPIUtils.DPI >= 120f) return Images.success_activate_120;
                return Images.success_activate_96;
            }
        }
        static public Image ImageActivation
        {
            get
            {
                if (DPIUtils.DPI >= 192f) return Images.image_activate_192;
                if (DPIUtils.DPI >= 168f) return Images.image_activate_168;
                if (DPIUtils.DPI >= 144f) return Images.image_activate_144;
                if (DPIUtils.DPI >= 120f) return Images.image_activate_120;
                return Images.image_activate_96;
            }
        }
        static public Image InfoActivation
        {
            get
            {
                if (DPIUtils.DPI >= 192f) return Images.info_activate_192;
                if (DPIUtils.DPI >= 168f) return Images.info_activate_168;
                if (DPIUtils.DPI >= 144f) return Images.info_activate_144;
                if (DPIUtils.DPI >= 120f) return Images.info_activate_120;
                return Images.info_activate_96;
            }
        }

        /// <summary>
        /// Groups images from a separate resource class, ImagesExcel, behind the same DPIUtils.DPI
        /// ladder, so callers reach them as DPIImages.Excel.DropArrow.
        /// </summary>
        public static class Excel
        {
            /// <summary>
            /// There are four tiers without a 168 step: DPI 144 up to just under 192 returns
            /// drop_arrow_144, and below 120 returns drop_arrow_96.
            /// </summary>
            static public Image DropArrow
            {
                get
                {
                    if (DPIUtils.DPI >= 192f) return ImagesExcel.drop_arrow_192;
                    if (DPIUtils.DPI >= 144f) return ImagesExcel.drop_arrow_144;
                    if (DPIUtils.DPI >= 120f) return ImagesExcel.drop_arrow_120;
                    return ImagesExcel.drop_arrow_96;
                }
            }
        }
    }
}
