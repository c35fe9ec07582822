/*
 * Loads a Spine character from the asset bundle named by strABName, with strResName as the base
 * name of its .png, .atlas and .json assets. Start calls AddCharacter, which builds runtime atlas
 * and skeleton data and gives them to the SkeletonAnimation already on this object.
 * CreateCharacter fills the assets by hand and adds a new SkeletonAnimation. In both, the
 * component gets its data only when CABManager invokes the callback.
 */
using UnityEngine;
using Spine;
using Spine.Unity;


    //добавление анимирования деталей


public class CABSpine : MonoBehaviour
{
    public Material materialPropertySource;

    public string strABName = "";
    public string strResName = "";

    private void Start()
    {
        AddCharacter(strABName, strResName);
    }

    public void AddCharacter(string abname, string name)
    {
        // Needs a SkeletonAnimation already attached, because the callback writes to it.
        SkeletonAnimation playerAnim = gameObject.GetComponent<SkeletonAnimation>();

        // The lambda captures this array and fills its only slot with the bundle's texture.
        Texture2D[] textures = new Texture2D[1];
        SpineAtlasAsset atlasdata = ScriptableObject.CreateInstance<SpineAtlasAsset>();
        SkeletonDataAsset playerData = ScriptableObject.CreateInstance<SkeletonDataAsset>();
        playerData.fromAnimation = new string[0];
        playerData.toAnimation = new string[0];
        playerData.duration = new float[0];
        playerData.scale = 0.01f;
        playerData.defaultMix = 0.15f;

        CABManager.instance.GetAssetBundle(abname, (AssetBundle ab) =>
        {
            textures[0] = ab.LoadAsset(name + ".png", typeof(Texture2D)) as Texture2D;
            // The atlas takes its material settings from materialPropertySource and its texture
            // from textures[0].
            atlasdata = SpineAtlasAsset.CreateRuntimeInstance(ab.LoadAsset(name + ".atlas", typeof(TextAsset)) as TextAsset, textures, materialPropertySource, true);
            playerData = SkeletonDataAsset.CreateRuntimeInstance(ab.LoadAsset(name + ".json", typeof(TextAsset)) as TextAsset, atlasdata, true, 0.01f);
            // Parses the skeleton JSON now, before the data is handed to the component.
            playerData.GetSkeletonData(false);
            playerAnim.skeletonDataAsset = playerData;
        });
    }
    public void CreateCharacter(string abname, string name)
    {
        SkeletonAnimation playerAnim;

        SpineAtlasAsset atlasdata = ScriptableObject.CreateInstance<SpineAtlasAsset>();
        SkeletonDataAsset playerData = ScriptableObject.CreateInstance<SkeletonDataAsset>();
        playerData.fromAnimation = new string[0];
        playerData.toAnimation = new string[0];
        playerData.duration = new float[0];
        playerData.scale = 0.01f;
        playerData.defaultMix = 0.15f;

        CABManager.instance.GetAssetBundle(abname, (AssetBundle ab) =>
        {
            atlasdata.atlasFile = ab.LoadAsset(name + ".atlas", typeof(TextAsset)) as TextAsset;

            Material[] materials = new Material[1];
            // Unlike AddCharacter, this builds the material from the Spine/Skeleton shader, with
            // the bundle's .png as its main texture.
            materials[0] = new Material(Shader.Find("Spine/Skeleton"));
            Texture tx = ab.LoadAsset(name + ".png", typeof(Texture)) as Texture;
            materials[0].mainTexture = tx;
            atlasdata.materials = materials;

            playerData.atlasAssets = new AtlasAssetBase[] { atlasdata };
            playerData.skeletonJSON = ab.LoadAsset(name + ".json", typeof(TextAsset)) as TextAsset;

            GameObject target = gameObject;
            target.transform.localPosition = Vector3.zero;
            target.transform.localScale = new Vector3(1, 1, 1);
            // Adds a new component rather than reusing one, unlike AddCharacter.
            playerAnim = target.AddComponent<SkeletonAnimation>();
            playerAnim.skeletonDataAsset = playerData;
            playerAnim.calculateTangents = true;
            playerAnim.loop = true;
        });
    }
}
