/*
 * Network and locale helpers. FollowURLRedirects runs as a Unity coroutine: it waits for each WWW
 * request to finish, requests whatever URL the LOCATION header names, and passes the last response
 * to onDone. GetLanguageCodeID maps a short locale code to a language-region ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using LEGO.WelraLor.Logger;
using UnityEngine;

namespace Utils
{
    public class URLHelper
    {
        private static ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// This key is looked up in responseHeaders exactly as written.
        /// </summary>
        private static readonly string redirectionKey = "LOCATION";

        public static IEnumerator FollowURLRedirects(string url, Action<WWW> onDone)
        {
            WWW www = new WWW(url);

            yield return www;

            // The loop continues as long as each new response also carries the header, so onDone
            // runs only after the first response without it.
            while (www.responseHeaders.ContainsKey(redirectionKey))
            {
                string newURL = www.responseHeaders[redirectionKey];
                www = new WWW(newURL);
                yield return www;

                logger.Debug("Changed url to: " + www.url);
            }

            logger.Debug("Final URL is: " + www.url);
            onDone(www);
        }

        /// <summary>
        /// For example, "fr" gives "fr-FR" and "zh-Hans" gives "zh-CN", while "en-US" passes
        /// through unchanged. Unlisted codes such as "en" reach default and throw.
        /// </summary>
        public static string GetLanguageCodeID(string localeCode)
        {
            var languageCodeId = string.Empty;
            switch (localeCode)
            {
                case "da":
                    languageCodeId = "da-DK";
                    break;

                case "de":
                    languageCodeId = "de-DE";
                    break;

                case "en-US":
                    languageCodeId = "en-US";
                    break;

                case "es":
                    languageCodeId = "es-ES";
                    break;

                case "fr":
                    languageCodeId = "fr-FR";
                    break;

                case "ja":
                    languageCodeId = "ja-JP";
                    break;

                case "ko":
                    languageCodeId = "ko-KR";
                    break;

                case "nl":
                    languageCodeId = "nl-NL";
                    break;

                case "ru":
                    languageCodeId = "ru-RU";
                    break;

                case "zh-Hans":
                    languageCodeId = "zh-CN";
                    break;

                default:
                    throw new Exception("Could not find language code ID for localeCode: " + localeCode);
            }
            return languageCodeId;
        }
    }
}
