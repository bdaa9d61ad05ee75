/*
 * XmlNode helpers that filter, compare and inherit attributes. The removal helpers collect
 * matching attributes first and remove them after the loop, because changing the attribute
 * collection during foreach would throw. Every method reads Attributes, which is null for nodes
 * other than elements.
 */
using SelneTro.Common.Utls;
using SelneTro.DependencyInjection;
using SelneTro.HtmlService;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Xml;

namespace SelneTro.PropertyEditModulePT.DiagramCanvasEdit.FontPropertyEdit
{
    internal static class XmlNodeExtension
    {
        /// <summary>
        /// Keeps only the named attributes and removes every other one. For example, a node with
        /// FontSize and Foreground, given "FontSize", ends up with only FontSize.
        /// </summary>
        public static void AddAttributes(this XmlNode xmlNode, params string[] attributeNames)
        {
            List<XmlAttribute> attrs = new List<XmlAttribute>();
            foreach (XmlAttribute attr in xmlNode.Attributes)
            {
                if (!attributeNames.Contains(attr.Name))
                {
                    attrs.Add(attr);
                }
            }
            attrs.ForEach(attr => xmlNode.Attributes.Remove(attr));
        }

        /// <summary>
        /// Removes each attribute whose name appears in the list; names that are not present are
        /// ignored.
        /// </summary>
        public static void RemoveAttributes(this XmlNode xmlNode, params string[] removeAttributeNames)
        {
            List<XmlAttribute> attrs = new List<XmlAttribute>();
            foreach (XmlAttribute attr in xmlNode.Attributes)
            {
                if (removeAttributeNames.Contains(attr.Name))
                {
                    attrs.Add(attr);
                }
            }
            attrs.ForEach(attr => xmlNode.Attributes.Remove(attr));
        }

        /// <summary>
        /// The check is one-sided: true when every attribute of the first node appears in the
        /// second with equal InnerText. For example, {A=1} against {A=1, B=2} is true, but the
        /// reverse is false. Two nodes with no attributes are equal.
        /// </summary>
        public static bool IsXmlNodeEqualeAttribute(this XmlNode xmlNode1, XmlNode xmlNode2)
        {
            if (xmlNode1.Attributes.Count == 0 && xmlNode2.Attributes.Count != 0)
            {
                return false;
            }
            foreach (XmlAttribute attr1 in xmlNode1.Attributes)
            {
                XmlAttribute attr2 = xmlNode2.Attributes[attr1.Name];
                if (attr2 == null)
                {
                    return false;
                }
                if (attr1.InnerText != attr2.InnerText)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Copies a parent attribute only when the child lacks it. A clone is appended, so the
        /// parent's own attribute stays on the parent.
        /// </summary>
        public static void AddParentNodeAttribute(this XmlNode childNode, XmlNode parentNode, params string[] attributeNames)
        {
            foreach (string name in attributeNames)
            {
                if (childNode.Attributes[name] == null)
                {
                    XmlAttribute parentAttribute = parentNode.Attributes[name];
                    if (parentAttribute != null)
                    {
                        childNode.Attributes.Append(parentAttribute.Clone() as XmlAttribute);
                    }
                }
            }
        }

    }
}
