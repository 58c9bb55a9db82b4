/*
 * Holds the application's current language and its message catalog, read from PO files and cached
 * per language. The sOf overloads translate a message id with an optional context, falling back to
 * the id when no catalog loaded. UI components subscribe through AutoUpdater. They are localized
 * right when they subscribe and again each time SetLanguage runs. The static constructor picks the
 * language from the current UI culture.
 */
namespace com.priroza.udpconfigc
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using com.priroza.udpconfigc.UI.View.WinForms;

    public class L
    {
        public delegate void LocalizeComponentDelegate();

        /// <summary>
        /// Lookup key of a message: its context and id, compared by value.
        /// </summary>
        public class Key
        {
            public Key(String msgCtxt, String msgId)
            {
                MsgCtxt = msgCtxt;
                MsgId = msgId;
            }

            public String MsgCtxt { get; set; }
            public String MsgId { get; set; }

            public override bool Equals(Object obj)
            {
                bool retval = false;
                Key key = obj as Key;
                if (key != null)
                {
                    retval = MsgCtxt == key.MsgCtxt && MsgId == key.MsgId;
                }

                return retval;
            }

            public override int GetHashCode()
            {
                // Null parts hash to a fixed constant, so keys that are Equal always hash alike.
                return (13 * 7 + (MsgCtxt != null ? MsgCtxt.GetHashCode() : 1374496523)) 
                        * 7 + (MsgId != null ? MsgId.GetHashCode() : 1374496523);
            }
        }

        static private Lang lang;
        static private Dictionary<Lang, MsgCatalog> msgCatalogCache = new Dictionary<Lang, MsgCatalog>();
        static private MsgCatalog msgCatalog;

        #region Language code translations

        public static String LangToLanguageCode(Lang language)
        {
            String retval;
            switch (language)
            {
                case Lang.English: retval = "en"; break;
                case Lang.German: retval = "de"; break;
                default: retval = "en"; break;
            }

            return retval;
        }

        public static Lang LanguageCodeToLang(String languageCode)
        {
            Lang retval;
            switch (languageCode)
            {
                case "en": retval = Lang.English; break;
                case "de": retval = Lang.German; break;
                // Lang.Max serves as the "unknown code" result.
                default: retval = Lang.Max; break;
            }

            return retval;
        }

        #endregion

        #region String translations

        public static String LangToString(Lang language)
        {
            return sOf(language, "English");
        }

        /// <summary>
        /// Compares s with each language's name as translated in that language's own catalog.
        /// Returns Lang.Max when nothing matches.
        /// </summary>
        public static Lang StringToLang(String s)
        {
            Lang retval = Lang.English;
            while(retval < Lang.Max)
            {
                if(sOf(retval, "English") == s)
                {
                    break;
                }
                retval++;
            }
            return retval;
        }

        #endregion

        public static Lang GetLanguage()
        {
            return lang;
        }

        /// <summary>
        /// Clearing the cache makes the PO files be read again before the current language is
        /// reapplied.
        /// </summary>
        public static void Reload()
        {
            msgCatalogCache.Clear();
            SetLanguage(lang);
        }

        public static void SetLanguage(Lang newLang)
        {
            lang = newLang;
            msgCatalog = GetMsgCatalog(newLang);
            OnLocalizationRequired();
        }

        /// <summary>
        /// Successful loads are cached. A failed load is not cached, so it is tried again on the
        /// next call.
        /// </summary>
        static MsgCatalog GetMsgCatalog(Lang language)
        {
            MsgCatalog retval;
            if (!msgCatalogCache.TryGetValue(language, out retval))
            {
                try
                {
                    retval = MsgCatalog.ReadPoFile(LangToLanguageCode(language));
                    msgCatalogCache.Add(language, retval);
                }
                catch
                {
                    // A null catalog makes every sOf call return the untranslated message id.
                    retval = null;
                }
            }
            return retval;
        }

        static int GetApplicationLanguage()
        {
            return System.Globalization.CultureInfo.CurrentUICulture.LCID;
        }

        static void SetApplicationLanguage(int lcid)
        {
        }

        static public void ReInit()
        {
            int lcid = GetApplicationLanguage();

            // The low byte of an LCID is the primary language ID. For example, de-AT 0x0C07 masks
            // to 0x07 and gives German. Unknown languages get English.
            switch (lcid & 255)
            {
                case 0x07: SetLanguage(Lang.German); break;
                case 0x09: SetLanguage(Lang.English); break;
                default: SetLanguage(Lang.English); break;
            }
        }

        private static PoEditForm poEditor = null;

        /// <summary>
        /// Keeps a single editor window: a second call brings the open one to the front.
        /// </summary>
        public static void ShowTranslationTool()
        {
            if (poEditor == null)
            {
                poEditor = new PoEditForm();
                poEditor.FormClosed += poEditor_FormClosed;
                poEditor.Show();
            }
            else
            {
                poEditor.Activate();
            }
        }

        static public void StoreLanguage()
        {
            // Maps the language back to its primary language ID, the reverse of ReInit.
            int lcid;
            switch (GetLanguage())
            {
                case Lang.English: lcid = 0x09; break;
                case Lang.German: lcid = 0x07; break;
                default: lcid = 0x09; break;
            }
            SetApplicationLanguage(lcid);
        }

        static event LocalizeComponentDelegate localizationRequired = null;

        /// <summary>
        /// Calls each new handler right away, so a component is localized as soon as it subscribes.
        /// </summary>
        static event LocalizeComponentDelegate LocalizationRequired
        {
            add
            {
                localizationRequired += value;
                if (value != null)
                {
                    value();
                }
            }

            remove
            {
                localizationRequired -= value;
            }
        }

        /// <summary>
        /// Ties a component's LocalizeComponent to language changes and unsubscribes it when the
        /// component or the updater is disposed.
        /// </summary>
        public class AutoUpdater : IDisposable
        {
            LocalizeComponentDelegate localizeComponent;
            bool disposed = false;

            public AutoUpdater(ILocalizableComponent component)
            {
                localizeComponent = component.LocalizeComponent;
                LocalizationRequired += localizeComponent;
                component.Disposed += component_Disposed;
            }

            void component_Disposed(object sender, EventArgs e)
            {
                LocalizationRequired -= localizeComponent;
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            protected virtual void Dispose(bool disposing)
            {
                if (!disposed)
                {
                    // The disposed flag makes repeated Dispose calls unsubscribe only once.
                    LocalizationRequired -= localizeComponent;
                    disposed = true;
                }
            }

            ~AutoUpdater()
            {
                Dispose(false);
            }
        }

        /// <summary>
        /// Uses the current language's catalog, or returns the id unchanged when none is loaded.
        /// </summary>
        public static String sOf(Key msgKey)
        {
            return msgCatalog != null ? msgCatalog.GetOrDefault(msgKey) : msgKey.MsgId;
        }

        public static String sOf(String msgId)
        {
            return msgCatalog != null ? msgCatalog.GetOrDefault(null, msgId) : msgId;
        }

        public static String sOf(String msgCtxt, String msgId)
        {
            return msgCatalog != null ? msgCatalog.GetOrDefault(msgCtxt, msgId) : msgId;
        }

        public static String sOf(Lang language, Key msgKey)
        {
            // The local catalog hides the static field, so lookups for another language leave the
            // current language alone.
            MsgCatalog msgCatalog = GetMsgCatalog(language);
            return msgCatalog != null ? msgCatalog.GetOrDefault(msgKey) : msgKey.MsgId;
        }

        public static String sOf(Lang language, String msgId)
        {
            MsgCatalog msgCatalog = GetMsgCatalog(language);
            return msgCatalog != null ? msgCatalog.GetOrDefault(null, msgId) : msgId;
        }

        public static String sOf(Lang language, String msgCtxt, String msgId)
        {
            MsgCatalog msgCatalog = GetMsgCatalog(language);
            return msgCatalog != null ? msgCatalog.GetOrDefault(msgCtxt, msgId) : msgId;
        }

        public static Key kOf(String msgId)
        {
            return new Key(null, msgId);
        }

        public static Key kOf(String msgCtxt, String msgId)
        {
            return new Key(msgCtxt, msgId);
        }

        /// <summary>
        /// Like StringToLang, but returns fallback instead of Lang.Max when no language name
        /// matches.
        /// </summary>
        public static Lang FindLanguage(string match, Lang fallback)
        {
            Lang result = Lang.English;
            while (result < Lang.Max)
            {
                if (match == LangToString(result))
                {
                    break;
                }
                result++;
            }
            if (result == Lang.Max)
            {
                result = fallback;
            }
            return result;
        }

        /// <summary>
        /// Runs on first use of L, so a catalog is loaded before any lookup.
        /// </summary>
        static L()
        {
            ReInit();
        }

        static void OnLocalizationRequired ()
        {
            if(localizationRequired != null)
            {
                localizationRequired();
            }
        }

        static void poEditor_FormClosed(object sender, FormClosedEventArgs e)
        {
            poEditor = null;
        }
    }
}
