// Replacement for the outside IconExtractor class (not served as a package): reads the icons in
// an executable file's Win32 resources through dnlib. A file that is not an executable, or has
// no icons, gives IconCount 0.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using dnlib.PE;
using dnlib.W32Resources;

namespace SyteVia.ClientUpdater.Library
{
    public class IconExtractor : IDisposable
    {
        private const int RT_ICON = 3;
        private const int RT_GROUP_ICON = 14;

        private readonly List<byte[]> _IconFiles = new List<byte[]>();

        public IconExtractor(string fileName)
        {
            PEImage image;
            try
            {
                image = new PEImage(fileName);
            }
            catch (Exception)
            {
                return;
            }

            using (image)
            {
                ResourceDirectory root = image.Win32Resources == null ? null : image.Win32Resources.Root;
                ResourceDirectory icons = Find(root, RT_ICON);
                ResourceDirectory groups = Find(root, RT_GROUP_ICON);
                if (icons == null || groups == null) return;

                foreach (ResourceDirectory group in groups.Directories)
                {
                    byte[] groupData = group.Data.First().CreateReader().ToArray();
                    this._IconFiles.Add(BuildIconFile(groupData, icons));
                }
            }
        }

        public int IconCount
        {
            get { return this._IconFiles.Count; }
        }

        public Icon GetIcon(int index)
        {
            return new Icon(new MemoryStream(this._IconFiles[index]));
        }

        public void Dispose()
        {
            this._IconFiles.Clear();
        }

        private static ResourceDirectory Find(ResourceDirectory root, int type)
        {
            return root == null ? null : root.Directories.FirstOrDefault(d => d.Name.HasId && d.Name.Id == type);
        }

        /// <summary>
        /// An .ico file from a GRPICONDIR: the 6-byte header, then a 16-byte entry for each image
        /// whose last field is the image's offset instead of its resource id, then the images.
        /// </summary>
        private static byte[] BuildIconFile(byte[] group, ResourceDirectory icons)
        {
            int count = BitConverter.ToUInt16(group, 4);
            List<byte[]> images = new List<byte[]>();
            for (int i = 0; i < count; i++)
            {
                int id = BitConverter.ToUInt16(group, 6 + i * 14 + 12);
                ResourceDirectory icon = icons.Directories.First(d => d.Name.HasId && d.Name.Id == id);
                images.Add(icon.Data.First().CreateReader().ToArray());
            }

            MemoryStream file = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(file);
            writer.Write(group, 0, 6);
            int offset = 6 + count * 16;
            for (int i = 0; i < count; i++)
            {
                writer.Write(group, 6 + i * 14, 8);
                writer.Write(images[i].Length);
                writer.Write(offset);
                offset += images[i].Length;
            }
            foreach (byte[] image in images)
            {
                writer.Write(image);
            }
            return file.ToArray();
        }
    }
}
