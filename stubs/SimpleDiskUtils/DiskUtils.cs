// Stand-in for SimpleDiskUtils' DiskUtils (the plug-in is not available here); see README.
using System.IO;
using UnityEngine;

namespace SimpleDiskUtils
{
    public class DiskUtils
    {
        // Free megabytes on the drive of the data folder; there is no external storage to tell apart.
        public static int CheckAvailableSpace(bool isExternalStorage)
        {
            return (int)(new DriveInfo(Application.persistentDataPath).AvailableFreeSpace / (1024 * 1024));
        }
    }
}
