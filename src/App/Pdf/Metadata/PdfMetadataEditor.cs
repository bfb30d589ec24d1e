/*
 * Edits a PDF document's XMP metadata through a table that maps names to backslash-separated key
 * paths in the metadata tree. Table keys are built as a counter, a separator string and a name,
 * and every lookup counts up from 0 until a key is missing, so one name can map to several paths
 * that are tried in order. TryResolve returns the value from the first path that yields one,
 * SetMappedValue writes the value to every path, and ApplyReplacements rebuilds existing leaves
 * along the paths of a fixed set of names. Each operation looks up the XMP root again among the
 * children of the document's metadata, and writing creates default metadata first if no root
 * exists.
 */
using System;
using System.Collections.Generic;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.PDF;

namespace App.Pdf.Metadata
{
    /// <summary>
    /// Tied to one document; the XMP root is never cached, so a root created by
    /// CreateDefaultMetadata is found by the next lookup.
    /// </summary>
    class PdfMetadataEditor
    {
        /// <summary>
        /// Tag values assigned to new nodes; GetNodeTag picks among them by key, and SetListValue
        /// uses the container and list-item tags directly.
        /// </summary>
        private const int PrefixedNodeTag = 1;
        private const int StructNodeTag = 6;
        private const int PropertyNodeTag = 7;
        private const int QualifierNodeTag = 8;
        private const int ContainerNodeTag = 9;
        private const int DescriptionNodeTag = 10;
        private const int ListItemNodeTag = 12;

        /// <summary>
        /// Maps counter-prefixed names to key paths; lookups stop at the first missing counter, so
        /// the entries for one name must be numbered consecutively from 0.
        /// </summary>
        private Dictionary<string, string> metadataPaths;
        private ImGearPDFDocument document;

        internal PdfMetadataEditor(ImGearPDFDocument document)
        {
            this.document = document;
            metadataPaths = new Dictionary<string, string>();

            // Dictionary.Add throws ArgumentException on a duplicate key, so the constructor fails
            // unless all these keys are distinct.
            metadataPaths.Add(PdfConversion.StringTableOne.GetString(1958999579), PdfConversion.StringTableThree.GetString(1958999576));
            metadataPaths.Add(PdfConversion.PathStrings.GetText(1958999567), PdfConversion.StringTableTwo.GetString(1958999579));
            metadataPaths.Add(PdfConversion.TertiaryStrings.Lookup(1958999578), PdfConversion.QuaternaryStrings.Lookup(1958999579));
            metadataPaths.Add(PdfConversion.StringTableOne.GetString(1958999578), PdfConversion.StringTableThree.GetString(1958999583));
            metadataPaths.Add(PdfConversion.PathStrings.GetText(1958999566), PdfConversion.StringTableTwo.GetString(1958999578));
            metadataPaths.Add(PdfConversion.TertiaryStrings.Lookup(1958999577), PdfConversion.QuaternaryStrings.Lookup(1958999578));
            metadataPaths.Add(PdfConversion.StringTableOne.GetString(1958999577), PdfConversion.StringTableThree.GetString(1958999582));
            metadataPaths.Add(PdfConversion.PathStrings.GetText(1958999565), PdfConversion.StringTableTwo.GetString(1958999577));
            metadataPaths.Add(PdfConversion.TertiaryStrings.Lookup(1958999576), PdfConversion.QuaternaryStrings.Lookup(1958999577));
            metadataPaths.Add(PdfConversion.StringTableOne.GetString(1958999576), PdfConversion.StringTableThree.GetString(1958999581));
        }

        internal void ApplyReplacements()
        {
            // For each of these four names, every consecutively numbered path is processed.
            string[] names = new string[] { PdfConversion.StringTableThree.GetString(1958999557), 
                                            PdfConversion.StringTableThree.GetString(1958999556), 
                                            PdfConversion.StringTableThree.GetString(1958999579), 
                                            PdfConversion.StringTableThree.GetString(1958999578) };
            foreach (string str in names)
            {
                // The int.MaxValue bound never matters in practice; the loop ends at the first
                // counter with no table entry.
                for (int i = 0; i < int.MaxValue; i++)
                {
                    string packetId = i.ToString() + PdfConversion.StringTableOne.GetString(1958999557) + str;
                    string strMetadata;
                    if (!this.metadataPaths.TryGetValue(packetId, out strMetadata))
                        break;
                    String[] strKeyList = strMetadata.Split('\\');
                    // The root is fetched again for each path; if it is null, ReplaceLeaf returns
                    // at once and nothing changes.
                    ReplaceLeaf(GetXmpRoot(), strKeyList, 0);
                }
            }
        }

        /// <summary>
        /// Follows the keys down the tree, and at the first node that is a leaf, whatever its
        /// depth, swaps in a new leaf that carries over the old data. The new leaf is appended, so
        /// it moves to the end of its parent's children.
        /// </summary>
        private void ReplaceLeaf(ImGearMetadataTree tree, string[] keys, int index)
        {
            if (tree == null)
                return;
            string key = keys[index];
            ImGearMetadataNode pNode = FindChild(tree, key);
            if (pNode == null)
                return;
            if (pNode is ImGearMetadataTree)
                ReplaceLeaf(pNode as ImGearMetadataTree, keys, index + 1);
            else
            {
                // The data is copied unchanged; the tag is recomputed from the key, and the data
                // type and constructor flag are set fresh.
                ImGearMetadataLeaf leaf = new ImGearMetadataLeaf(ImGearMetadataFormats.XMP, GetNodeTag(key), (pNode as ImGearMetadataLeaf).Data, ImGearNativeDataTypes.UTF8, true, key);
                tree.Children.Remove(pNode);
                tree.Children.Add(leaf);
            }
        }

        /// <summary>
        /// Tries paths in counter order and returns the first that yields a value. For example,
        /// with entries numbered 0 and 1 for a name, path 1 is tried only if path 0 fails, and at
        /// counter 2 the lookup misses, so the method returns false with an empty string.
        /// </summary>
        internal bool TryResolve(string name, out string value)
        {
            for (int i = 0; ; i++)
            {
                String packetId = i.ToString() + PdfConversion.StringTableThree.GetString(1958999577) + name;
                if (!this.metadataPaths.ContainsKey(packetId))
                {
                    value = String.Empty;
                    return false;
                }
                else
                {
                    String strMetadata = this.metadataPaths[packetId];
                    String[] strKeyList = strMetadata.Split('\\');
                    // A null root makes every path fail, so the loop runs until the counter has no
                    // table entry.
                    if (TryGetNodeValue(GetXmpRoot(), strKeyList, 0, out value))
                        return true;
                }
            }
        }

        /// <summary>
        /// Unlike TryResolve, this writes the value to every path numbered for the name, not only
        /// the first.
        /// </summary>
        internal void SetMappedValue(string name, string value)
        {
            if (GetXmpRoot() == null)
                CreateDefaultMetadata();
            for (int i = 0; ; i++)
            {
                String packetId = i.ToString() + PdfConversion.QuaternaryStrings.Lookup(1958999557) + name;
                if (!this.metadataPaths.ContainsKey(packetId))
                    return;
                else
                {
                    String strMetadata = this.metadataPaths[packetId];
                    String[] strKeyList = strMetadata.Split('\\');
                    SetNodeValue(GetXmpRoot(), strKeyList, 0, value);
                }
            }
        }

        /// <summary>
        /// Checks only the direct children of the document's metadata child, which is cast to a
        /// tree, and returns the first subtree with the matching name, or null if there is none.
        /// </summary>
        private ImGearMetadataTree GetXmpRoot()
        {
            for (int i = 0; i < (document.Metadata.Child as ImGearMetadataTree).Children.Count; i++)
            {
                ImGearMetadataNode pNode = (document.Metadata.Child as ImGearMetadataTree).Children[i];
                if (pNode is ImGearMetadataTree && (pNode as ImGearMetadataTree).Name == PdfConversion.StringTableOne.GetString(1958999556))
                    return pNode as ImGearMetadataTree;
            }
            return null;
        }

        /// <summary>
        /// A temporary document is created only to supply default metadata. The clone is taken
        /// before Dispose so that the copy outlives it, and it replaces the document's whole
        /// metadata child.
        /// </summary>
        private void CreateDefaultMetadata()
        {
            ImGearPDFDocument pDoc = new ImGearPDFDocument();
            document.Metadata.Child = pDoc.Metadata.Child.Clone();
            pDoc.Dispose();
        }

        /// <summary>
        /// A linear search by exact name; when several children share a name, only the first is
        /// ever found. Returns null when nothing matches.
        /// </summary>
        private ImGearMetadataNode FindChild(ImGearMetadataTree tree, string name)
        {
            for (int i = 0; i < tree.Children.Count; i++)
            {
                ImGearMetadataNode pChild = tree.Children[i];
                if (pChild.Name == name)
                    return pChild;
            }
            return null;
        }

        /// <summary>
        /// Creates missing nodes on the way down: an empty tree for each missing intermediate key,
        /// or a leaf holding the value for a missing last key. For keys {a, b, c} with only a
        /// present, b becomes a new tree and c a new leaf under it.
        /// </summary>
        private void SetNodeValue(ImGearMetadataTree tree, string[] keys, int index, string value)
        {
            string key = keys[index];
            ImGearMetadataNode pNode = FindChild(tree, key);

            if (pNode == null)
            {
                // For a one-dimensional array, GetLength(0) is the same as Length.
                if (index < keys.GetLength(0) - 1)
                {
                    pNode = new ImGearMetadataTree();
                    pNode.Tag = GetNodeTag(key);
                    pNode.Name = key;
                    tree.Children.Add(pNode);
                }
                else
                {
                    ImGearMetadataNode pChild = new ImGearMetadataLeaf(ImGearMetadataFormats.XMP, GetNodeTag(key), value, ImGearNativeDataTypes.UTF8, false, key);
                    tree.Children.Add(pChild);
                    return;
                }
            }

            // An existing leaf is overwritten even when it is not at the last key, which stops the
            // descent there. A newly created tree falls through to the recursion below.
            if (!(pNode is ImGearMetadataTree))
                (pNode as ImGearMetadataLeaf).Data = value;
            else
            {
                if (key == PdfConversion.EngineStrings.GetString(1958999579))
                    SetListValue(pNode as ImGearMetadataTree, value);
                else
                    SetNodeValue(pNode as ImGearMetadataTree, keys, index + 1, value);
            }
        }

        /// <summary>
        /// Replaces all existing children with one container that has a list item per
        /// comma-separated part. For example, "x,y" gives two items whose leaves hold "x" and "y".
        /// Split does not trim, so "x, y" stores " y", and an empty value yields one item with an
        /// empty leaf.
        /// </summary>
        private void SetListValue(ImGearMetadataTree tree, string value)
        {
            tree.Children.Clear();

            ImGearMetadataTree pNode = new ImGearMetadataTree();
            pNode.Name = PdfConversion.QuaternaryStrings.Lookup(1958999556);
            pNode.Format = ImGearMetadataFormats.XMP;
            pNode.Tag = ContainerNodeTag;
            tree.Children.Add(pNode);

            String[] strKeyList = value.Split(',');
            foreach (String strKey in strKeyList)
            {
                ImGearMetadataTree itemNode = new ImGearMetadataTree(ImGearMetadataFormats.XMP, ListItemNodeTag, PdfConversion.PrimaryStrings.Lookup(1958999583));
                pNode.Children.Add(itemNode);

                ImGearMetadataLeaf leaf = new ImGearMetadataLeaf(ImGearMetadataFormats.XMP, GetNodeTag(PdfConversion.EngineStrings.GetString(1958999578)), strKey, ImGearNativeDataTypes.UTF8, false, PdfConversion.EngineStrings.GetString(1958999578));
                itemNode.Children.Add(leaf);
            }
        }

        /// <summary>
        /// Compares the key with table strings in this order and returns the first match. The last
        /// test is a prefix check through the culture-sensitive IndexOf(string). Any other key gets
        /// PropertyNodeTag.
        /// </summary>
        private int GetNodeTag(string key)
        {
            if (key == PdfConversion.SecondaryStrings.Lookup(1958999570))
                return QualifierNodeTag;
            else if (key == PdfConversion.EngineStrings.GetString(1958999577))
                return ContainerNodeTag;
            else if (key == PdfConversion.StringTableTwo.GetString(1958999557))
                return DescriptionNodeTag;
            else if (key == PdfConversion.TertiaryStrings.Lookup(1958999579))
                return ListItemNodeTag;
            else if (key == PdfConversion.SecondaryStrings.Lookup(1958999569))
                return StructNodeTag;
            else if (key.IndexOf(PdfConversion.EngineStrings.GetString(1958999576)) == 0)
                return PrefixedNodeTag;

            return PropertyNodeTag;
        }

        /// <summary>
        /// Treats the first child as the container and joins the data of the first leaf of each
        /// item, adding a separator after each. Items with no children are skipped. The Substring
        /// call then drops the last two characters of the joined text.
        /// </summary>
        private string GetListValue(ImGearMetadataTree tree)
        {
            string strVal = String.Empty;
            if ((tree.Children != null) && (tree.Children.Count > 0) && (tree.Children[0] != null))
            {
                foreach (Object child in (tree.Children[0] as ImGearMetadataTree).Children)
                {
                    if ((child as ImGearMetadataTree).Children.Count > 0)
                    {
                        strVal += ((child as ImGearMetadataTree).Children[0] as ImGearMetadataLeaf).Data as string;
                        strVal += PdfConversion.StringTableTwo.GetString(1958999556);
                    }
                }
                if (strVal.Length > 0)
                    strVal = strVal.Substring(0, strVal.Length - 2);
            }
            return strVal;
        }

        /// <summary>
        /// Descends along the keys. A subtree whose key matches the list key is read whole through
        /// GetListValue and returns true, ignoring any remaining keys. A leaf counts as a result
        /// only at the last key, and a leaf found earlier gives false.
        /// </summary>
        private bool TryGetNodeValue(ImGearMetadataTree tree, string[] keys, int index, out string value)
        {
            if (tree == null)
            {
                value = string.Empty;
                return false;
            }

            string key = keys[index];
            ImGearMetadataNode pNode = FindChild(tree, key);
            if (pNode == null)
            {
                value = string.Empty;
                return false;
            }

            if (pNode is ImGearMetadataTree)
            {
                if (key == PdfConversion.PrimaryStrings.Lookup(1958999582))
                {
                    value = GetListValue(pNode as ImGearMetadataTree);
                    return true;
                }
                return TryGetNodeValue(pNode as ImGearMetadataTree, keys, index + 1, out value);
            }
            else if (index == keys.GetLength(0) - 1)
            {
                // The data is cast directly, so a leaf holding a non-string value throws here
                // instead of returning false.
                value = (String)((pNode as ImGearMetadataLeaf).Data);
                return true;
            }

            value = string.Empty;
            return false;
        }
    }
}
