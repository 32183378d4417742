using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using WELVOVEX;

/// <summary>
/// The models, materials and icons riders are drawn with. The scene gives the shared prefabs and
/// materials; LoadAsset makes one character asset per master character (its logos and its own
/// body, bike and helmet materials made from the templates, each named after the master's asset
/// path) and one icon per master user icon, in id order. Lives across scenes.
/// </summary>
public class AssetModels : SingletonMonoBehaviour<AssetModels>
{
    public class CharacterAvatarAsset
    {
        public int Id;
        public string Name;
        public Sprite Logo;
        public Sprite LogoBlack;
        public GameObject PrefabsModel;
        public Material BodyMaterial;
        public Material BikeMaterial;
        public Material HelmetMaterial;
    }

    public GameObject BlankPlayerModel;
    public GameObject GatePrefab;
    public InfomationComponent InfoPrefab;
    public RuntimeAnimatorController AnimatorPlayerInGame;
    public Material HairMaterial;
    public Material FehairMaterial;
    public Material SkinMaterial;

    [SerializeField]
    private Material bodyMaterial;
    [SerializeField]
    private Material bikeMaterial;
    [SerializeField]
    private Material helmetMaterial;

    private readonly List<CharacterAvatarAsset> characters = new List<CharacterAvatarAsset>();

    public List<Sprite> UserIconList { get; } = new List<Sprite>();
    public bool IsLoaded { get; private set; }
    public int TotalCharacter => characters.Count;

    protected override void Awake()
    {
        base.Awake();
        if (Instance == this)
            DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Builds the assets again from the master lists; an id that is not in the list gets the first
    /// character.
    /// </summary>
    public void LoadAsset(IEnumerable<MasterCharacter> masterCharacters, IEnumerable<MasterUserIcon> masterUserIcons)
    {
        characters.Clear();
        foreach (var master in masterCharacters.Where(x => x.IsValid).OrderBy(x => x.MasterCharacterId))
        {
            int id = master.MasterCharacterId;
            characters.Add(new CharacterAvatarAsset
            {
                Id = id,
                Name = string.IsNullOrEmpty(master.Name) ? "TEAM " + id : master.Name,
                Logo = CreateSprite(master.IconPath ?? "Logo_" + id),
                LogoBlack = CreateSprite((master.IconPath ?? "Logo_" + id) + "_black"),
                PrefabsModel = BlankPlayerModel,
                BodyMaterial = CreateMaterial(bodyMaterial, master.BodyMaterialPath ?? "Body_" + id),
                BikeMaterial = CreateMaterial(bikeMaterial, master.BikeMaterialPath ?? "Bike_" + id),
                HelmetMaterial = CreateMaterial(helmetMaterial, "Helmet_" + id),
            });
        }

        UserIconList.Clear();
        foreach (var icon in masterUserIcons.Where(x => x.IsValid).OrderBy(x => x.Id))
            UserIconList.Add(CreateSprite(icon.ImgPath ?? "UserIcon_" + icon.Id));

        IsLoaded = true;
    }

    public CharacterAvatarAsset GetCharacterAvatarAsset(int id)
    {
        return characters.FirstOrDefault(x => x.Id == id) ?? characters.FirstOrDefault();
    }

    public int RandomCharacterId()
    {
        return characters.Count == 0 ? 1 : characters[Random.Range(0, characters.Count)].Id;
    }

    private static Sprite CreateSprite(string name)
    {
        var texture = new Texture2D(8, 8);
        var sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        sprite.name = name;
        return sprite;
    }

    private static Material CreateMaterial(Material template, string name)
    {
        if (template == null)
            return null;
        var material = Instantiate(template);
        material.name = name;
        return material;
    }
}
