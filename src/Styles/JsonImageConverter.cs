/*
 * Turns images into JSON values and back. Writing converts a Bitmap to its encoded file bytes,
 * which Json.NET emits as a base64 string. Reading decodes that base64 into a new Bitmap.
 */
using Newtonsoft.Json;
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;

namespace ObroVik.AddIns.Styles
{
    [ComVisible(false)]
    class JsonImageConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return true;
        }

        public override object ReadJson(JsonReader reader,
            Type objectType, object existingValue, JsonSerializer serializer)
        {
            string s = (string)reader.Value;
            if (s == null)
                return null;
            // A JSON null yields null above. Any other value must be valid base64 holding image
            // data that GDI+ can read.
            var stringBytes = Convert.FromBase64String(s);
            var stringStream = new MemoryStream(stringBytes);
            stringStream.Position = 0;
            // The stream is left open, because a GDI+ image loaded from a stream needs that stream
            // for as long as the image is used.
            return (Bitmap)Image.FromStream(stringStream);
        }

        public override void WriteJson(JsonWriter writer,
            object value, JsonSerializer serializer)
        {
            var img = (Bitmap)value;
            var converter = new ImageConverter();
            // ImageConverter produces the image's encoded bytes rather than raw pixels, which
            // ReadJson can load back.
            writer.WriteValue((byte[])converter.ConvertTo(
              img, typeof(byte[])));
        }
    }
}
