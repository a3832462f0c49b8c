namespace ObroVik.AddIns.Common
{
    using ObroVik.AddIns.Styles;
    using ObroVik.AddIns.Templates;

    /// <summary>
    /// The images of DPIImages as sprite sets, one image per DPI, for controls that pick the image by their own DPI; loaded once.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class DPISprites
    {
        static public readonly SpriteSet Error = new SpriteSet() { Sprite100 = Images.mb_error_96, Sprite125 = Images.mb_error_120, Sprite150 = Images.mb_error_144, Sprite175 = Images.mb_error_168, Sprite200 = Images.mb_error_192 };

        static public readonly SpriteSet Question = new SpriteSet() { Sprite100 = Images.mb_question_96, Sprite125 = Images.mb_question_120, Sprite150 = Images.mb_question_144, Sprite175 = Images.mb_question_168, Sprite200 = Images.mb_question_192 };

        static public readonly SpriteSet Warning = new SpriteSet() { Sprite100 = Images.mb_warning_96, Sprite125 = Images.mb_warning_120, Sprite150 = Images.mb_warning_144, Sprite175 = Images.mb_warning_168, Sprite200 = Images.mb_warning_192 };

        static public readonly SpriteSet Informer = new SpriteSet() { Sprite100 = Images.mb_information_96, Sprite125 = Images.mb_information_120, Sprite150 = Images.mb_information_144, Sprite175 = Images.mb_information_168, Sprite200 = Images.mb_information_192 };
    }
}
