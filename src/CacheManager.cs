/*
 * Caches textures as PNG files in one folder per category under Unity's temporary cache path,
 * using the given name as the file name. textureNamed reads a cached file back and can expire it
 * by age. setTextureNamed writes a file and replaces any file already at that path.
 */
using UnityEngine;
using System;
using System.IO;


public class CacheManager {
    private static string PathForCategory(string category) {
        string directory = Application.temporaryCachePath;
        return Path.Combine(directory, category);
    }

    private static string PathForName(string name, string category) {
        return Path.Combine(PathForCategory(category), name);
    }
    
    public static Texture2D textureNamed(string name, string category, uint ttl = 0) {
        Texture2D texture = null;
        string path = PathForName(name, category);
        if (File.Exists(path) == true) {
            bool expired = false;
            // A ttl of zero turns expiry off. Age is measured in seconds from the file's creation
            // time, so with a ttl of 60 a file created 90 seconds ago is deleted and null is
            // returned.
            if (ttl > 0) {
                FileInfo info = new FileInfo(path);
                double age = (DateTime.UtcNow - info.CreationTimeUtc).TotalSeconds;
                if (ttl < age) {
                    File.Delete(path);
                    expired = true;
                }
            }
            if (expired == false) {
                using (FileStream stream = new FileStream(path, FileMode.Open)) {
                    using (BinaryReader reader = new BinaryReader(stream)) {
                        // The 2x2 size is only a starting size, because LoadImage resizes the
                        // texture to match the decoded image.
                        texture = new Texture2D(2, 2);
                        byte[] data = reader.ReadBytes((int)(reader.BaseStream.Length));
                        texture.LoadImage(data);
                    }
                }
            }
        }
        // Null means the file was missing or had just expired.
        return texture;
    }


    public static void setTextureNamed(Texture2D texture, string name, string category) {
        try {
            string directory = PathForCategory(category);
            string path = Path.Combine(directory, name);
            byte[] data = texture.EncodeToPNG();
            
            if (Directory.Exists(directory) == false) {
                Directory.CreateDirectory(directory);
            }
            // The existing file has to be deleted first, because FileMode.CreateNew throws if the
            // path already exists.
            if (File.Exists(path) == true) {
                File.Delete(path);
            }
            using (FileStream stream = new FileStream(path, FileMode.CreateNew)) {
                using (BinaryWriter writer = new BinaryWriter(stream)) {
                    writer.Write(data);
                }
            }
        }
        catch (Exception e) {
            // Any failure, including a failed PNG encode or directory creation, is logged rather
            // than thrown, so the caller carries on with no cache entry written.
            Debug.LogException(e);
        }
    }
}
