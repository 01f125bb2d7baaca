/*
 * Models one avatar feature as a type, a reference string and a file path, which the constructor
 * splits at its last slash into a directory part and a file name.
 */
using System;

public class AvatarFeature {

    public enum AvatarFeatureType { HAIRCUT, CLOTHES, SHAPE, EYEBROW, EYE, NOSE, EAR, MOUTH };
    public AvatarFeature.AvatarFeatureType featureType;
    public string featureRef;
    public string filepath; // single featurepath
    public string filename;
    public string path;

    public AvatarFeature(AvatarFeature.AvatarFeatureType pFeatureType, string pFeatureRef, string pFilepath) {
        this.featureType = pFeatureType;
        this.featureRef = pFeatureRef;
        this.filepath = pFilepath;
        // For "a/b/c.png" this gives "/c.png", keeping the slash. A path without a slash makes
        // LastIndexOf return -1, and Substring then throws.
        this.filename = filepath.Substring(filepath.LastIndexOf("/"));
        this.path = filepath.Substring(0, filepath.LastIndexOf("/"));
    }
}
