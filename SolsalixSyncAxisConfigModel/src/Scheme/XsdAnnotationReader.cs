/*
 * Loads the schema embedded in the assembly, compiles it, and flattens its documentation
 * annotations into a list of (path, name, text) entries that GetAnnotation searches. The single
 * instance is built when the class is first used, and its constructor runs Read. Read walks every
 * global element recursively through its complex-type content, then records the direct children of
 * each named global complex type. Paths are element names joined with '/', and attribute entries
 * add the attribute name as a last segment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Schema;

namespace Solsalix.SyncAxisConfig.Model.Scheme
{
    public class XsdAnnotationReader
    {
        /// <summary>
        /// The static initializer creates the only instance, so the schema is read and flattened
        /// the first time the class is touched.
        /// </summary>
        private static XsdAnnotationReader instance = new XsdAnnotationReader();

        private XsdAnnotationReader()
        {
            Read();
        }

        public static XsdAnnotationReader Instance
        {
            get { return instance; }
        }

        private XmlSchemaSet set;
        /// <summary>
        /// Entries are (slash path, local name, documentation text). When both an element and its
        /// complex type are annotated, two entries share one path, and lookups return whichever was
        /// added first.
        /// </summary>
        List<Tuple<string, string, string>> elements = new List<Tuple<string, string, string>>();

        private void Read()
        {
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Solsalix.SyncAxisConfig.Model.Scheme.syncAXISConfigSchema.xsd"))
            {
                var xsd = XmlSchema.Read(stream, null);
                set = new XmlSchemaSet();
                set.Add(xsd);
                // Compiling fills post-compilation properties such as ElementSchemaType and
                // ContentTypeParticle, which ProcessItem relies on to walk types and children.
                set.Compile();

                foreach (XmlSchemaElement item in set.GlobalElements.Values)
                {
                    // The path starts at the element's own name. For example, a root "A" with
                    // child "B" yields entries under "A" and "A/B".
                    ProcessItem(0, item.Name, item, true);
                }

                foreach (var item in set.GlobalTypes.Values)
                {
                    var complexType = item as XmlSchemaComplexType;

                    if (complexType != null)
                    {
                        // Anonymous types have no name and are skipped. Because recursive is
                        // false, a named type records only its direct children, as
                        // "TypeName/Child".
                        if (complexType.Name != null)
                            ProcessItem(0, complexType.Name, complexType, false);
                    }
                }
            }
        }

        /// <summary>
        /// An empty objectPath matches the first entry with that local name, whatever its path.
        /// Otherwise property is appended and the full path must match exactly: "A/B" with "c"
        /// looks up "A/B/c". Null is returned when nothing matches.
        /// </summary>
        public string GetAnnotation(string objectPath, string property)
        {
            if (elements.Count == 0)
            {
                new XsdAnnotationReader().Read();
            }

            if (string.IsNullOrWhiteSpace(objectPath))
            {
                var item = elements.FirstOrDefault(x => x.Item2 == property);
                if(item != null)
                {
                    return item.Item3;
                }
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(property))
                {
                    objectPath = objectPath + "/" + property;
                }

                var item = elements.FirstOrDefault(x => x.Item1 == objectPath);

                if (item != null)
                {
                    return item.Item3;
                }
            }

            return null;
        }

        /// <summary>
        /// Callers have already appended this element's name to parentName, so the element's own
        /// documentation is stored under its full path.
        /// </summary>
        private void ProcessItem(int hierarchy, string parentName, XmlSchemaElement item, bool recursive)
        {
            if (item == null) return;

            var documentation = GetDocumentation(item.Annotation);
            if (documentation != null)
            {
                elements.Add(new Tuple<string, string, string>(parentName, item.Name, documentation));
            }

            var complexType = item.ElementSchemaType as XmlSchemaComplexType;
            if (complexType != null)
            {
                documentation = GetDocumentation(complexType.Annotation);
                if (documentation != null)
                {
                    elements.Add(new Tuple<string, string, string>(parentName, item.Name, documentation));
                }

                foreach (XmlSchemaObject att in complexType.Attributes)
                {
                    var ann = (XmlSchemaAnnotated) att;
                    if (ann != null)
                    {
                        documentation = GetDocumentation(ann.Annotation);
                        if (documentation != null)
                        {
                            elements.Add(new Tuple<string, string, string>(parentName + "/" + GetName(ann), GetName(ann), documentation));
                        }
                    }
                }

                // The hierarchy value is passed through the recursion but never affects what is
                // recorded.
                if (recursive)
                {
                    ProcessItem(hierarchy, parentName, complexType, true);
                }
            }
        }

        /// <summary>
        /// Only sequence, choice or all content is walked, and it descends one nested group level.
        /// Non-element items at that level arrive as null and are dropped by the null check.
        /// </summary>
        private void ProcessItem(int hierarchy, string parentName, XmlSchemaComplexType item, bool recursive)
        {
            var group = item.ContentTypeParticle as XmlSchemaGroupBase;
            if (group != null)
            {
                foreach (var groupItem in group.Items)
                {
                    var schemaElement = groupItem as XmlSchemaElement;
                    if (schemaElement != null)
                        ProcessItem(hierarchy + 1, parentName + "/" + schemaElement.Name, schemaElement, recursive);

                    var schemaGroup = groupItem as XmlSchemaGroupBase;
                    if (schemaGroup != null)
                    {
                        foreach (var schemaGroupItem in schemaGroup.Items)
                        {
                            ProcessItem(hierarchy + 1, parentName + "/" + (schemaGroupItem as XmlSchemaElement)?.Name,
                                schemaGroupItem as XmlSchemaElement, recursive);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Text from every markup node is joined with single spaces and trimmed. An annotation
        /// without text returns an empty string rather than null, so it is still recorded.
        /// </summary>
        private string GetDocumentation(XmlSchemaAnnotation annotation)
        {
            if (annotation == null) return null;

            var builder = new StringBuilder();

            foreach (var item in annotation.Items)
            {
                var node = item as XmlSchemaDocumentation;
                foreach (XmlNode marker in node.Markup)
                {
                    if (builder.Length > 0) builder.Append(' ');
                    builder.Append(marker.InnerText);
                }
            }

            return builder.ToString().Trim();
        }

        /// <summary>
        /// For a group reference, the local part of the referenced qualified name is returned; any
        /// other kind yields null.
        /// </summary>
        private string GetName(XmlSchemaAnnotated annotated)
        {
            var attr = annotated as XmlSchemaAttribute;
            if (attr != null)
            {
                return attr.Name;
            }

            var attrGroup = annotated as XmlSchemaAttributeGroup;
            if (attrGroup != null)
            {
                return attrGroup.Name;
            }

            var attrGroupRef = annotated as XmlSchemaAttributeGroupRef;
            if (attrGroupRef != null)
            {
                return attrGroupRef.RefName?.Name;
            }

            var element = annotated as XmlSchemaElement;
            if (element != null)
            {
                return element.Name;
            }

            return null;
        }
    }
}
