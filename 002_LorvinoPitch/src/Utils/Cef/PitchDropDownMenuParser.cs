/*
 * Localizes drop-down menu JSON before turning it into generated DropDownMenu objects.
 * ParseInitialMenus edits each menu and its items in place as a JSON tree, letting UpdateText copy
 * the current UI language's text over the default, then serializes the edited tree and
 * deserializes it.
 */
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Utils.Cef.Generated;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;

namespace Lorvino.Pitch.Utils.Cef
{
    public class PitchDropDownMenuParser : IPitchDropDownMenuParser
    {
        private readonly ISerializationHelper serializationHelper;
        private readonly ILocalizationManager localizationManager;

        public PitchDropDownMenuParser(
            ISerializationHelper serializationHelper,
            ILocalizationManager localizationManager)
        {
            this.serializationHelper = serializationHelper;
            this.localizationManager = localizationManager;
        }

        private void UpdateText(JObject obj)
        {
            // For a current UI culture of de-DE this gives "de", so the key read below is
            // "text_de".
            var currentLanguage =
                localizationManager.CurrentUICulture.TwoLetterISOLanguageName.ToLowerInvariant();

            var localizedText = obj.Property("text_" + currentLanguage)?.Value?.ToString();

            // A missing or empty localized value leaves the existing "text" value unchanged.
            if (!string.IsNullOrEmpty(localizedText))
            {
                obj.Property("text").Value = localizedText;
            }
        }
        
        public Generated.DropDownMenu[] ParseInitialMenus(string menusJson)
        {
            var menus = JArray.Parse(menusJson);

            foreach (var jObject in menus.OfType<JObject>())
            {
                UpdateText(jObject);

                // A menu without an "items" property gets an empty array, so its item loop does
                // nothing.
                var items = jObject.Property("items")?.Value ?? new JArray();

                foreach (var token in items)
                {
                    UpdateText(token as JObject);
                }
            }

            // The round trip through a string lets the deserializer see the localized "text"
            // values.
            return serializationHelper.Deserialize<DropDownMenu[]>(menus.ToString());
        }
    }
}
