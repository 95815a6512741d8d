/*
 * Picks scene and asset paths out of a loaded AssetBundle by matching names. GetScenePath prefers
 * a device-size variant of the scene and falls back to the plain name. FindAssetPath does a
 * case-insensitive substring search, and HasAsset only checks whether that search found anything.
 */
using UnityEngine;
using System;

public static class AssetBundleExtensions {
    private const string WidescreenSuffix = "-phone";
    private const string TabletSuffix = "-tablet";

    public static string GetScenePath(this AssetBundle bundle, string sceneName) {
        var paths = bundle.GetAllScenePaths();
        string result = null;
        string sizeSuffix = null;
      
        // On a widescreen device with sceneName Menu, the target is a path ending in Menu-phone;
        // on other devices it is Menu-tablet.
        if (SystemInfoManager.IsWidescreenDevice) {
            sizeSuffix = sceneName + WidescreenSuffix;
        } else {
            sizeSuffix = sceneName + TabletSuffix;
        }

        for (int i = 0; i < paths.Length; i++) {
            var path = paths[i];
            if(path.EndsWith(sizeSuffix)) {
                result = path;
                break;
            }
        }

        // The second pass runs only when no sized variant exists, and null is returned if neither
        // pass matches.
        if(result == null) {
            for (int i = 0; i < paths.Length; i++) {
                var path = paths[i];
                if(path.EndsWith(sceneName)) {
                    result = path;
                    break;
                }
            }
        }

        return result;
    }

    public static string FindAssetPath(this AssetBundle assetBundle, string name) {
        string path = null;
        if (name != null) {
            var names = assetBundle.GetAllAssetNames();
            foreach (var assetName in names) {
                // The first match in bundle order wins, so a search for hero would match an asset
                // named assets/heroes/hero_big.prefab.
                if (assetName.IndexOf(name, StringComparison.InvariantCultureIgnoreCase) > -1) {
                    path = assetName;
                    break;
                }
            }
        }
        return path;
    }

    public static bool HasAsset(this AssetBundle assetBundle, string name) {
        string path = assetBundle.FindAssetPath(name);
        return path != null;
    }
}
