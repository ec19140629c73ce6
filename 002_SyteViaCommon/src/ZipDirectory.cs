/*
 * Builds a tree of directories and files from the relative paths of zipped entries, in a form that
 * can be serialized to XML. AddFile takes an entry's relative path, splits off the first segment,
 * finds or creates a child ZipDirectory with that name, and recurses on the rest of the path until
 * only the file name is left, which is then stored in that directory's Files. CopyFrom fills this
 * node from another one: it reuses the child objects for a shallow copy and clones them when the
 * parameters ask for a deep copy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using SyteVia.Common.Serialization;
using SyteVia.Common.Types;

namespace SyteVia.Common
{
    /// <summary>
    /// Used to store the relative files & directories with the zipped file
    /// Meant for serialization to xml
    /// </summary>
    [Serializable]
    public class ZipDirectory : SerializationBase
    {

        #region INNER CLASS VARIABLES
        private ZipDirectory _parentDirectory;
        #endregion

        #region MEMBER VARIABLES
        private List<ZipDirectory> _subDirectories;
        private List<ZipInnerFile> _files;
        private string _directoryName;
        #endregion

        #region PROPERTIES

        /// <summary>
        /// List of files IN THIS DIRECTORY **ONLY**
        /// </summary>
        [XmlArray("files")]
        [XmlArrayItem("file")]
        public List<ZipInnerFile> Files
        {
            // Creates the list on first access, so callers and the XML serializer always get a
            // list to add to, never null.
            get { if (_files == null) _files = new List<ZipInnerFile>(); return _files; }
            private set { _files = value; }
        }

        /// <summary>
        /// List of child directories **ONLY** - i.e. only one level deep
        /// </summary>
        [XmlArray("subDirectories")]
        [XmlArrayItem("directory")]
        public List<ZipDirectory> SubDirectories
        {
            get { if (_subDirectories == null) _subDirectories = new List<ZipDirectory>(); return _subDirectories; }
            private set { _subDirectories = value; }
        }

        /// <summary>
        /// The name of this directory from which the file was zipped
        /// </summary>
        [XmlAttribute("directoryName")]
        public string DirectoryName { get { return _directoryName; } set { _directoryName = value; } }

        #endregion

        #region CONSTRUCTORS
        public ZipDirectory() { }

        public ZipDirectory(string relativeDirectoryName)
        {
            // Keeps only the first path segment, so "docs/sub/a.txt" names this node "docs".
            DirectoryName = GetFirstNameFromPath(relativeDirectoryName);
        }
        #endregion

        #region PRIVATE METHODS
        private void ProcessDir(string relativeDir)
        {
            var parentDir = Path.GetDirectoryName(relativeDir);
            if (String.IsNullOrEmpty(parentDir))
                return;
            var dirName = GetFirstNameFromPath(relativeDir);
            if (CheckForSubDirectory(dirName))
                return;
            SubDirectories.Add(new ZipDirectory(relativeDir));
        }

        private string GetFirstNameFromPath(string relativePath)
        {
            // Looks for a backslash only when no forward slash exists, so "a\\b/c" splits at the
            // slash and returns "a\\b"; a path with no separator comes back whole.
            var index = relativePath.IndexOf("/");
            if (index <= -1)
            {
                index = relativePath.IndexOf("\\");
                if (index <= -1)
                    return relativePath;
            }
            return relativePath.Substring(0, index);
        }

        //I only need one level away from the current directory
        private string GetNextPartOfPath(string relativePath)
        {
            // Returns everything after the first separator, for example "sub/a.txt" from
            // "docs/sub/a.txt", or null when there is no separator; it uses the same rule as
            // GetFirstNameFromPath for choosing the separator.
            var index = relativePath.IndexOf("/");
            if (index <= -1)
            {
                index = relativePath.IndexOf("\\");
                if (index <= -1)
                    return null;
            }
            return relativePath.Substring(index + 1, relativePath.Length - (index + 1));
        }

        private ZipDirectory FindDirectory(string relativeDir)
        {
            // Linear search that returns the first child whose name matches exactly with a
            // case-sensitive comparison, or null.
            ZipDirectory directory = null;
            foreach (var dir in SubDirectories)
            {
                if (dir.DirectoryName.Equals(relativeDir))
                {
                    directory = dir;
                    break;
                }
            }
            return directory;
        }

        private bool CheckForSubDirectory(string relativeDir)
        {
            var found = false;
            foreach (var dir in SubDirectories)
            {
                if (dir.DirectoryName.Equals(relativeDir))
                {
                    found = true;
                    break;
                }
            }
            return found;
        }
        #endregion

        #region PUBLIC METHODS

        public void AddFile(ZipInnerFile file, string relativePath)
        {
            // Trace for FileName "a.txt" and path "docs/sub/a.txt": the path does not match and is
            // longer, so the "docs" child is found or created, the call recurses with "sub/a.txt",
            // then with "a.txt", and that call matches and adds the file.
            if (file.FileName.Equals(relativePath))
            {
                Files.Add(file);
                return;
            }
            // A path that differs from the file name but is no longer than it cannot hold a
            // directory prefix, so the file is not added anywhere.
            if (relativePath.Length <= file.FileName.Length)
                return;
            var dirName = GetFirstNameFromPath(relativePath);
            var dir = FindDirectory(dirName);
            if (dir != null)
            {
                dir.AddFile(file, GetNextPartOfPath(relativePath));
                return;
            }
            // The constructor cuts the full path down to its first segment, so this child gets the
            // same name that FindDirectory searched for, and later files under that name reach
            // this node.
            dir = new ZipDirectory(relativePath);
            SubDirectories.Add(dir);
            dir.AddFile(file, GetNextPartOfPath(relativePath));
        }

        public override void CopyFrom(ICloneable o, CloneParameters parameters)
        {
            // The base state is copied first; if the source is not a ZipDirectory, nothing else is
            // changed.
            base.CopyFrom(o, parameters);
            if (!(o is ZipDirectory))
                return;
            var originalObject = (ZipDirectory)o;
            DirectoryName = originalObject.DirectoryName;
            if (originalObject.Files != null)
            {
                var newFiles = new List<ZipInnerFile>();
                foreach (var originalFile in originalObject.Files)
                {
                    ZipInnerFile newFile;
                    // With null parameters, or when IsDeepCopy is false, the new list holds the
                    // same file objects as the source, so edits to a file show in both trees.
                    if (parameters != null && parameters.IsDeepCopy)
                        newFile = (ZipInnerFile)originalFile.Clone();
                    else
                        newFile = originalFile;
                    newFiles.Add(newFile);
                }
                Files = newFiles;
            }
            if (originalObject.SubDirectories == null)
                return;
            var newDirectories = new List<ZipDirectory>();
            foreach (var originalDirectory in originalObject.SubDirectories)
            {
                ZipDirectory newDirectory;
                if (parameters != null && parameters.IsDeepCopy)
                    newDirectory = (ZipDirectory)originalDirectory.Clone();
                else
                    newDirectory = originalDirectory;
                newDirectories.Add(newDirectory);
            }
            // Assigns a new list even for a shallow copy, so adding or removing children in one
            // tree does not change the other tree's list.
            SubDirectories = newDirectories;
        }
        #endregion

    }
}
