/*
 * Holds up to eight versions of one glyph image, one per display scale from 100% to 350%, and
 * picks one for a given dpi. GetImage first maps the dpi to a scale bucket. If that bucket is
 * empty, getNearestImage looks at lower scales and then falls back to the smallest scale that is
 * set. JsonImageConverter serializes each image, and ToString summarizes which scales are present.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using Newtonsoft.Json;

namespace ObroVik.AddIns.Styles
{
    [ComVisible(false)]
    public class SpriteSet
    {
        /// <summary>
        /// True only when all eight images are null. Setting any one scale makes the set non-empty.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                if (Sprite100 != null)
                    return false;
                if (Sprite125 != null)
                    return false;
                if (Sprite150 != null)
                    return false;
                if (Sprite175 != null)
                    return false;
                if (Sprite200 != null)
                    return false;
                if (Sprite250 != null)
                    return false;
                if (Sprite300 != null)
                    return false;
                if (Sprite350 != null)
                    return false;
                return true;
            }
        }

        /// <summary>
        /// Sprite image for 100% dpi
        /// </summary>
        [Description("Sprite image for 100% dpi")]
        [JsonConverter(typeof(JsonImageConverter))]
        [DefaultValue(typeof(Image), null)]
        public Image Sprite100 { get; set; } = null;

        /// <summary>
        /// Sprite image for 125% dpi
        /// </summary>
        [Description("Sprite image for 125% dpi")]
        [JsonConverter(typeof(JsonImageConverter))]
        [DefaultValue(typeof(Image), null)]
        public Image Sprite125 { get; set; } = null;

        /// <summary>
        /// Sprite image for 150% dpi
        /// </summary>
        [Description("Sprite image for 150% dpi")]
        [JsonConverter(typeof(JsonImageConverter))]
        [DefaultValue(typeof(Image), null)]
        public Image Sprite150 { get; set; } = null;

        /// <summary>
        /// Sprite image for 175% dpi
        /// </summary>
        [Description("Sprite image for 175% dpi")]
        [JsonConverter(typeof(JsonImageConverter))]
        [DefaultValue(typeof(Image), null)]
        public Image Sprite175 { get; set; } = null;

        /// <summary>
        /// Sprite image for 200% dpi
        /// </summary>
        [Description("Sprite image for 200% dpi")]
        [JsonConverter(typeof(JsonImageConverter))]
        [DefaultValue(typeof(Image), null)]
        public Image Sprite200 { get; set; } = null;

        /// <summary>
        /// Sprite image for 250% dpi
        /// </summary>
        [Description("Sprite image for 250% dpi")]
        [JsonConverter(typeof(JsonImageConverter))]
        [DefaultValue(typeof(Image), null)]
        public Image Sprite250 { get; set; } = null;

        /// <summary>
        /// Sprite image for 300% dpi
        /// </summary>
        [Description("Sprite image for 300% dpi")]
        [JsonConverter(typeof(JsonImageConverter))]
        [DefaultValue(typeof(Image), null)]
        public Image Sprite300 { get; set; } = null;

        /// <summary>
        /// Sprite image for 350% dpi
        /// </summary>
        [Description("Sprite image for 350% dpi")]
        [JsonConverter(typeof(JsonImageConverter))]
        [DefaultValue(typeof(Image), null)]
        public Image Sprite350 { get; set; } = null;

        /// <summary>
        /// Returns null only when no image is set at all. Otherwise it always returns some image,
        /// even if it was made for another scale.
        /// </summary>
        public Image GetImage(int dpi)
        {
            Image rez = null;

            // Each threshold is the scale percent applied to 96 dpi, using integer math: 350→336,
            // 300→288, 250→240, 200→192, 175→168, 150→144, 125→120. The first threshold the dpi
            // reaches wins, so dpi 144 and dpi 150 both select Sprite150. Anything below 120,
            // including 96, selects Sprite100.
            if (dpi >= 350 * 96 / 100)
                rez = Sprite350;
            else if (dpi >= 300 * 96 / 100)
                rez = Sprite300;
            else if (dpi >= 250 * 96 / 100)
                rez = Sprite250;
            else if (dpi >= 200 * 96 / 100)
                rez = Sprite200;
            else if (dpi >= 175 * 96 / 100)
                rez = Sprite175;
            else if (dpi >= 150 * 96 / 100)
                rez = Sprite150;
            else if (dpi >= 125 * 96 / 100)
                rez = Sprite125;
            else
                rez = Sprite100;

            // An empty bucket is not an error. The lookup falls back with the same dpi.
            if (rez == null)
                rez = getNearestImage(dpi);

            return rez;
        }

        private Image getNearestImage(float dpi)
        {
            Image rez = null;

            // The conditions fall through while sprites are null, so the search walks downward,
            // starting one scale below the dpi's own bucket. At dpi 144 with Sprite150 missing, it
            // tries Sprite125 and then Sprite100. Below dpi 120, none of these branches can match.
            if (dpi >= 350 * 96 / 100 && Sprite300 != null)
                rez = Sprite300;
            else if (dpi >= 300 * 96 / 100 && Sprite250 != null)
                rez = Sprite250;
            else if (dpi >= 250 * 96 / 100 && Sprite200 != null)
                rez = Sprite200;
            else if (dpi >= 200 * 96 / 100 && Sprite175 != null)
                rez = Sprite175;
            else if (dpi >= 175 * 96 / 100 && Sprite150 != null)
                rez = Sprite150;
            else if (dpi >= 150 * 96 / 100 && Sprite125 != null)
                rez = Sprite125;
            else if (dpi >= 125 * 96 / 100 && Sprite100 != null)
                rez = Sprite100;

            // With nothing lower available, the smallest set scale is taken. For example, dpi 96
            // with only Sprite200 set returns Sprite200.
            if (rez == null)
                rez = Sprite100 ?? Sprite125 ?? Sprite150 ?? Sprite175 ?? Sprite200 ?? Sprite250 ?? Sprite300 ?? Sprite350;

            return rez;
        }

        /// <summary>
        /// Labels each set image by its scale number in ascending order, one per line with "; "
        /// between entries. Returns an empty string when the set is empty.
        /// </summary>
        public override string ToString()
        {
            var rez = new List<string>();

            if (Sprite100 != null)
                rez.Add("100dpi");

            if (Sprite125 != null)
                rez.Add("125dpi");

            if (Sprite150 != null)
                rez.Add("150dpi");

            if (Sprite175 != null)
                rez.Add("175dpi");

            if (Sprite200 != null)
                rez.Add("200dpi");

            if (Sprite250 != null)
                rez.Add("250dpi");

            if (Sprite300 != null)
                rez.Add("300dpi");

            if (Sprite350 != null)
                rez.Add("350dpi");

            return string.Join("; " + Environment.NewLine, rez);
        }
    }
}
