// Small working replacement for XNA 3.1's Microsoft.Xna.Framework.Storage: a storage device is a
// folder (Guide.BeginShowStorageDeviceSelector picks it), and a container is a folder in it, named
// after the title, whose files the game reads and writes with System.IO.

using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageDevice
    {
        readonly string m_Folder;

        internal StorageDevice(string folder)
        {
            m_Folder = folder;
        }

        /// <summary>
        /// True while the device's folder can be reached.
        /// </summary>
        public bool IsConnected
        {
            get { return Directory.Exists(m_Folder); }
        }

        /// <summary>
        /// Opens the title's container, making its folder the first time.
        /// </summary>
        public StorageContainer OpenContainer(string titleName)
        {
            return new StorageContainer(Directory.CreateDirectory(System.IO.Path.Combine(m_Folder, titleName)).FullName);
        }
    }

    public class StorageContainer : IDisposable
    {
        internal StorageContainer(string path)
        {
            Path = path;
        }

        /// <summary>
        /// The container's folder.
        /// </summary>
        public string Path { get; private set; }

        /// <summary>
        /// Files go straight to the folder, so there is nothing left to commit.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
