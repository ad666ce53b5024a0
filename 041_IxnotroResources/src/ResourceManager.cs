/*
 * Switches the application's localized strings by merging one of nine per-locale XAML resource
 * dictionaries into Application.Current.Resources. The static constructor merges the shared
 * General.xaml dictionary the first time any member of the class is touched, so
 * Application.Current must already exist by then. InitResource then merges English and marks it
 * current, and SetLocale swaps the active locale dictionary for another. The map holds one
 * ResourceDictionary instance per locale, and SetLocale removes a locale by finding that same
 * instance in MergedDictionaries. LocaleInfos lists display names for the same nine locales in the
 * same order, and SetTheme does nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Ixnotro.Resources.Defines;

namespace Ixnotro.Resources
{
    /// <summary>
    /// リソース管理用
    /// </summary>
    public static class ResourceManager
    {
        #region フィールド

        /// <summary>
        /// ロケールリソースマップ
        /// </summary>
        private static readonly IReadOnlyDictionary<Locales, ResourceDictionary> _localesMap = new Dictionary<Locales, ResourceDictionary>
        {
            [Locales.EnEN] = new ResourceDictionary()
                {Source = new Uri($@"pack://application:,,,/{typeof(ResourceManager).Assembly.GetName().Name};component/Resources/Culture.en-EN.xaml")},
            [Locales.ZhCN] = new ResourceDictionary()
                {Source = new Uri($@"pack://application:,,,/{typeof(ResourceManager).Assembly.GetName().Name};component/Resources/Culture.ch-CH.xaml")},
            [Locales.DaDK] = new ResourceDictionary()
                {Source = new Uri($@"pack://application:,,,/{typeof(ResourceManager).Assembly.GetName().Name};component/Resources/Culture.da-DA.xaml")},
            [Locales.DeDE] = new ResourceDictionary()
                {Source = new Uri($@"pack://application:,,,/{typeof(ResourceManager).Assembly.GetName().Name};component/Resources/Culture.de-DE.xaml")},
            [Locales.EsES] = new ResourceDictionary()
                { Source = new Uri($@"pack://application:,,,/{typeof(ResourceManager).Assembly.GetName().Name};component/Resources/Culture.es-ES.xaml") },
            [Locales.FaIR] = new ResourceDictionary()
                { Source = new Uri($@"pack://application:,,,/{typeof(ResourceManager).Assembly.GetName().Name};component/Resources/Culture.fa-IR.xaml") },
            [Locales.ItIT] = new ResourceDictionary()
                { Source = new Uri($@"pack://application:,,,/{typeof(ResourceManager).Assembly.GetName().Name};component/Resources/Culture.it-IT.xaml") },
            [Locales.RuRU] = new ResourceDictionary()
                { Source = new Uri($@"pack://application:,,,/{typeof(ResourceManager).Assembly.GetName().Name};component/Resources/Culture.ru-RU.xaml") },
            [Locales.TrTR] = new ResourceDictionary()
                { Source = new Uri($@"pack://application:,,,/{typeof(ResourceManager).Assembly.GetName().Name};component/Resources/Culture.tr-TR.xaml") }
        };

        /// <summary>
        /// 現在のロケール
        /// </summary>
        private static Locales _locale;

        #endregion

        #region プロパティ

        /// <summary>
        /// 現在のロケール
        /// </summary>
        public static Locales CurrentLocale => _locale;

        /// <summary>
        /// ロケール一覧
        /// </summary>
        public static IReadOnlyList<LocaleInfo> LocaleInfos { get; } = new List<LocaleInfo>(new[]
        {
            new LocaleInfo(Locales.EnEN, "English"),
            new LocaleInfo(Locales.ZhCN, "中文"),
            new LocaleInfo(Locales.DaDK, "Dansk"),
            new LocaleInfo(Locales.DeDE, "Deutsch"),
            new LocaleInfo(Locales.EsES, "Español"),
            new LocaleInfo(Locales.FaIR, "فارسی"),
            new LocaleInfo(Locales.ItIT, "Italiano"),
            new LocaleInfo(Locales.RuRU, "Русский"),
            new LocaleInfo(Locales.TrTR, "Türkçe")
        });
        #endregion

        #region メソッド

        /// <summary>
        /// 共通リソースの初期化
        /// </summary>
        static ResourceManager()
        {
            // The assembly name is read by reflection, so the pack URI points at General.xaml
            // inside this assembly whatever it is named.
            var gUri = new Uri($@"pack://application:,,,/{typeof(ResourceManager).Assembly.GetName().Name};component/General.xaml");
            var gResource = new ResourceDictionary { Source = gUri };
            Application.Current.Resources.MergedDictionaries.Add(gResource);
        }

        /// <summary>
        /// ロケールリソースの初期化
        /// </summary>
        public static void InitResource()
        {
            // English is meant to stay merged for the whole run: SetLocale never removes it, so a
            // later locale sits above it and any key missing from that locale falls back to the
            // English value.
            Application.Current.Resources.MergedDictionaries.Add(_localesMap[Locales.EnEN]);
            // Without this, _locale keeps its default enum value, which SetLocale would treat as
            // the locale already shown.
            _locale = Locales.EnEN;
        }

        /// <summary>
        /// ロケールリソース変更
        /// </summary>
        /// <param name="loc">ロケール</param>
        public static void SetLocale(Locales loc)
        {
            // Requests for the current locale, or for one not in the map, are ignored, so repeated
            // calls add no duplicate dictionaries.
            if (_locale == loc ||
                !_localesMap.ContainsKey(loc))
            {
                return;
            }

            // Only a non-English current dictionary is removed, and only if it is still in the
            // merged list. Example: after InitResource, SetLocale(ZhCN) then SetLocale(DeDE)
            // removes ZhCN and adds DeDE, leaving General, EnEN, DeDE.
            if (_locale != Locales.EnEN &&
                Application.Current.Resources.MergedDictionaries.Contains(_localesMap[_locale]))
            {
                Application.Current.Resources.MergedDictionaries.Remove(_localesMap[_locale]);
            }
            // Added last so its keys win over same-named keys in the English and General
            // dictionaries.
            Application.Current.Resources.MergedDictionaries.Add(_localesMap[loc]);
            _locale = loc;
        }

        /// <summary>
        /// テーマ変更
        /// </summary>
        /// <param name="theme">テーマ</param>
        public static void SetTheme(Themes theme)
        {
        }

        #endregion
    }
}
