/*
 * Reads polymorphic material JSON: the whole object is loaded, its Type member picks which
 * MaterialDto subclass to create, and the object's properties are then copied into that instance.
 * Writing is switched off, so Json.NET writes materials with its default behaviour and does not
 * call WriteJson.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace VALNOTEC.Core.Models
{
    /// <summary>
    /// 按素材类型反序列化素材
    /// </summary>
    public class MaterialDtoSerializer : JsonConverter
    {
        public override bool CanWrite
        {
            get
            {
                return false;
            }
        }

        public override bool CanConvert(Type objectType)
        {
            return typeof(MaterialDto).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Anything other than an object, such as a null token or an array, yields null.
            if (reader.TokenType != JsonToken.StartObject)
            {
                return null;
            }

            JObject jsonObject = JObject.Load(reader);
            JToken typeToken;
            // The lookup ignores case, so "type", "Type" and "TYPE" all match; an object without
            // it fails with FormatException.
            if (!jsonObject.TryGetValue("Type", StringComparison.OrdinalIgnoreCase, out typeToken))
            {
                throw new FormatException("Can't find member 'type'.");
            }

            MaterialType materialType = typeToken.ToObject<MaterialType>();
            MaterialDto material;
            // Six file-like types share FileMaterial; any other value, such as an integer outside
            // the listed cases, throws FormatException.
            switch (materialType)
            {
                case MaterialType.HikBackPlay:
                    material = new HikBackDeviceMaterial();
                    break;
                case MaterialType.HikRealPlay:
                    material = new HikMaterial();
                    break;
                case MaterialType.LocalPlayback:
                    material = new VideoBackPlayMaterial();
                    break;
                case MaterialType.Dicom:
                case MaterialType.Video:
                case MaterialType.Image:
                case MaterialType.Word:
                case MaterialType.PPT:
                case MaterialType.Excel:
                    material = new FileMaterial();
                    break;
                case MaterialType.Text:
                    material = new TextMaterial();
                    break;
                case MaterialType.Mosaic:
                    material = new MosaicMaterial();
                    break;
                default:
                    throw new FormatException();
            }

            // Populate fills the chosen instance instead of deserializing again, which would route
            // back into this converter and recurse; a fresh reader over the JObject is needed
            // because the original reader has already moved past the object.
            serializer.Populate(jsonObject.CreateReader(), material);
            return material;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
