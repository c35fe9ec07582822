// Stand-in for the Spine runtime (Spine, Spine.Unity), a renderer and animation runtime: plain, it
// keeps what it is given and draws nothing. Only what CABSpine calls.
using UnityEngine;

namespace Spine
{
    public class SkeletonData
    {
        public string json;
        public float scale;
    }
}

namespace Spine.Unity
{
    public class AtlasAssetBase : ScriptableObject
    {
        public Material[] materials = new Material[0];
    }

    public class SpineAtlasAsset : AtlasAssetBase
    {
        public TextAsset atlasFile;
        public Texture2D[] textures;

        /// <summary>
        /// Ignores materialPropertySource and makes one Spine/Skeleton material for the first
        /// texture; Spine copies that material for each atlas page.
        /// </summary>
        public static SpineAtlasAsset CreateRuntimeInstance(TextAsset atlasText, Texture2D[] textures, Material materialPropertySource, bool initialize)
        {
            var atlas = CreateInstance<SpineAtlasAsset>();
            atlas.atlasFile = atlasText;
            atlas.textures = textures;
            atlas.materials = new[] { new Material(Shader.Find("Spine/Skeleton")) { mainTexture = textures.Length > 0 ? textures[0] : null } };
            return atlas;
        }
    }

    public class SkeletonDataAsset : ScriptableObject
    {
        public AtlasAssetBase[] atlasAssets = new AtlasAssetBase[0];
        public TextAsset skeletonJSON;
        public float scale = 0.01f;
        public string[] fromAnimation = new string[0];
        public string[] toAnimation = new string[0];
        public float[] duration = new float[0];
        public float defaultMix;
        Spine.SkeletonData m_Data;

        public static SkeletonDataAsset CreateRuntimeInstance(TextAsset skeletonDataFile, AtlasAssetBase atlasAsset, bool initialize, float scale = 0.01f)
        {
            var asset = CreateInstance<SkeletonDataAsset>();
            asset.skeletonJSON = skeletonDataFile;
            asset.atlasAssets = new[] { atlasAsset };
            asset.scale = scale;
            return asset;
        }

        /// <summary>
        /// Keeps the JSON text unparsed, so bad data passes; Spine parses it and gives null on
        /// failure.
        /// </summary>
        public Spine.SkeletonData GetSkeletonData(bool quiet) =>
            m_Data ?? (skeletonJSON == null ? null : m_Data = new Spine.SkeletonData { json = skeletonJSON.text, scale = scale });
    }

    public class SkeletonAnimation : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        public bool calculateTangents;
        public bool loop;
    }
}
