/*
 * Holds app-wide settings in one lazily created shared instance. Init initialises UtilPushwoosh,
 * builds localeModels from the bundled age-gate country list and initialises UtilLocalization.
 * setLocale then loads the chosen language's JSON, which GetText and GetNum read keys from.
 * setLocale must run before GetText or GetNum, because localizationJSON starts as null.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Quatelix
{
    public class Config
    {
        public static Config instance
        {
            get
            {
                // The instance is created on first access, but the public constructor still allows
                // separate instances.
                if( _instance == null )
                {
                    _instance = new Config();
                }
                return _instance;
            }
        }

        public string filePath = "http://media.example/";

        public bool DEBUG = false;

        public string shareURL;

        //Users
        public ModelMedia userMediaModel;
        public int userMode;

        //Media list
        public ModelMedia[] mediaModels;

        //Localization
        public Quatelix.JSONObject localizationJSON = null;
        public Font localFont = null;

        private static Config _instance;

        public Config() {
        }

        public void Init()
        {
            UtilPushwoosh.Init();

            TextAsset file = Resources.Load<TextAsset>("Datas/locale");
            JSONObject info = new JSONObject(file.text);
            // Each entry in age_gate.countries becomes one ModelLocale, in the same order.
            List<JSONObject> list = info.GetField("age_gate").GetField("countries").list;
            localeModels = new ModelLocale[list.Count];

            var i = 0;

            foreach (JSONObject j in list)
            {
                // legal_age is stored as a string and parsed, so a non-numeric value throws.
                // format_type "YY" or "MM\/DD\/YY" sets one flag, and any other value leaves both
                // false. A missing banned field counts as false.
                localeModels[i] = new ModelLocale(j.GetField("code").str,
                                                  j.GetField("prefix").str,
                                                  j.GetField("name").str,
                                                  int.Parse(j.GetField("legal_age").str),
                                                  j.GetField("format_type").str == "YY",
                                                  j.GetField("format_type").str == "MM\\/DD\\/YY",
                                                  j.GetField("banned") ? j.GetField("banned").b : false
                                                 );
                i++;
            }
            // Only en_GB is passed here, whatever locales were read above.
            UtilLocalization.Init(new string[] { "en_GB" }, "en_GB");
        }

        public void setLocale(ModelLocale locale)
        {
            // For example, a locale whose language is "en_GB" loads Datas/Localization/en_GB.
            TextAsset asset = Resources.Load<TextAsset>("Datas/Localization/" + locale.language);
            currentLocalModel = locale;
            localizationJSON = new JSONObject(asset.text);
            // shareURL is re-read from the new language file each time a locale is set.
            shareURL = GetText("paramShareURL");
        }

        public ModelLocale currentLocalModel;
        public ModelLocale[] localeModels;

        public static void ResetText(UnityEngine.UI.Text text, bool deleteFontCharacterInfo = false)
        {
            if (text && deleteFontCharacterInfo)
            {
                // This changes the Font object itself, so every Text sharing that font is
                // affected.
                text.font.characterInfo = null;
            }
        }

        public float GetNum(string name)
        {
            if (localizationJSON.HasField(name))
            {
                return localizationJSON.GetField(name).n;
            }
            else
            {
                Debug.LogError("Error: [" + name + "] Num is not specified");
                // Callers cannot tell this -1 from a stored value of -1.
                return -1;
            }
        }

        public string GetText(string name)
        {
            if (localizationJSON.HasField(name))
            {
                return localizationJSON.GetField(name).str;
            }
            else
            {
                Debug.LogError("Error: [" + name + "] Text is not specified");
                // A missing key returns this visible placeholder instead of null.
                return "Error: Text is not specified";
            }
        }
    }
}
