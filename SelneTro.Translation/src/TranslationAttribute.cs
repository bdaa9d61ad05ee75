/*
 * Marks a property with an optional translation key that TranslationViewModel uses to fill and
 * refresh it.
 */
using System;

namespace SelneTro.Translation
{
    /// <summary>
    /// 翻译属性，和翻译UI共同使用
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class TranslationAttribute : Attribute
    {
        public string Key { get; }

        public TranslationAttribute(string key = null)
        {
            Key = key;
        }
    }
}
