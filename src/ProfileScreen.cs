/*
 * Drives a profile editing screen: it fills the birthday, height and gender dropdowns, loads the
 * stored user info into the fields, and turns on the apply button whenever a value changes. Each
 * frame, Update checks the chosen birthday and turns the button off for dates that do not exist,
 * while CheckDate marks future dates in red and sets correctDate. Pressing apply either uploads a
 * picked photo and then saves, or saves straight away, through SaveData, which sends the request
 * and refreshes avatars elsewhere in the scene. The avatar can come from a grid of preset icons or
 * from the image picker, and pickImageDef records which was chosen last. OnDisable throws away any
 * unsaved preview.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Assets.Scripts.Extensions;
using UniRx.Async;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Zenject;

public class ProfileScreen : MonoBehaviour
{
    [SerializeField]
    private InputField Nickname;

    [SerializeField]
    private InputField PR;

    [SerializeField]
    private Dropdown day;

    [SerializeField]
    private Dropdown month;

    [SerializeField]
    private Dropdown year;

    [SerializeField]
    private Dropdown height;

    [SerializeField]
    private Dropdown gender;

    [SerializeField]
    private InputField weight;

    [SerializeField]
    private Image AvaIcon;

    [SerializeField]
    private Button applyChange;

    [SerializeField]
    private Button pickerImage;

    [SerializeField]
    private ImagePicker imgPicker;

    [SerializeField]
    private UIScrollGrid scrollIcon;

    /// <summary>
    /// Replaced in Start by the stored icon id; the icon grid index doubles as the icon id sent to
    /// the server.
    /// </summary>
    private int currentIndexSelect = -1;

    private UIScrollItem selectedIcon;


    /// <summary>
    /// Each flag turns true the first time its dropdown list is seen open, and no code here sets it
    /// back, so the list is snapped to the current value only on that first open.
    /// </summary>
    private bool monthOpen, dayOpen, yearOpen, HeightOpen;
    /// <summary>
    /// pickImageDef is true after a preset icon is clicked, which makes SaveData send a null icon
    /// URL; correctDate must be true for apply to go ahead.
    /// </summary>
    private bool pickImageDef = false, correctDate = false;

    [Inject]
    private readonly RemoteResourceResolver remoteResourceResolver;

    // Use this for initialization
    private void Start()
    {
        month.ClearOptions();
        day.ClearOptions();
        year.ClearOptions();
        height.ClearOptions();

        List<string> list = new List<string>();
        // A blank option at index 0 means "not chosen", so the month and day indexes equal their
        // numbers and the year index is the year minus 1918.
        list.Add("");
        month.AddOptions(list);
        day.AddOptions(list);
        year.AddOptions(list);

        month.AddOptions(createItems(1, 12, 1));
        day.AddOptions(createItems(1, 31, 1));
        year.AddOptions(createItems(1919, DateTime.Now.Year, 1));
        // Height has no blank option, so index 0 is 120.
        height.AddOptions(createItems(120, 219, 1));

        month.onValueChanged.AddListener(delegate
        {
            ChangeValue();
        });
        day.onValueChanged.AddListener(delegate
        {
            ChangeValue();
        });
        year.onValueChanged.AddListener(delegate
        {
            ChangeValue();
        });
        height.onValueChanged.AddListener(delegate
        {
            ChangeValue();
        });
        gender.onValueChanged.AddListener(delegate
        {
            ChangeValue();
        });
        Nickname.onValueChanged.AddListener(delegate
        {
            ChangeValue();
        });
        PR.onValueChanged.AddListener(delegate
        {
            ChangeValue();
        });
        weight.onValueChanged.AddListener(delegate
        {
            ChangeValue();
            // Besides marking a change, this clears the field if it parses to a negative number.
            PositiveValidate(weight);
        });

        scrollIcon.OnClickOneItem = OnClickItem;
        scrollIcon.OnCreateOneItem = CreateOneItem;

        imgPicker = GetComponent<ImagePicker>();
        imgPicker.imgLogo = AvaIcon;

        remoteResourceResolver.AvatarIconProperty.Subscribe(icon =>
        {
            if (icon != null && AvaIcon != null)
            {
                AvaIcon.sprite = icon;
            }
        }, true);

        // The rider's icon until the player picks another.
        currentIndexSelect = RuntimeData.user.info.iconId;
        var avatarIconAssetList = AssetModels.Instance.UserIconList;
        var iconDatas = avatarIconAssetList.Select(x => new ItemDataIcon(x)).ToList<ItemDataBase>();

        scrollIcon.Initialize(iconDatas, 4, null, 0f);
        refressData();

        applyChange.onClick.AddListener(() =>
        {
            if (correctDate == false)
            {
                UIPopupManager.CreatePopup<UIPopupBase>("将来の日付は設定できません", null)
                              .SetTitle("登録に失敗しました");
                return;
            }
            // Cleared after each accepted apply; OnEnable or CheckDate computes it again.
            correctDate = false;
            // A pending picked file means the photo must be uploaded first, and that path saves
            // with the uploaded URL.
            if (!String.IsNullOrEmpty(imgPicker.filePathNotSave))
            {
                pickImageDef = false;
                UploadImageLocalServer();

                remoteResourceResolver.ApplyPreviewImage();
            }
            else
            {
                SaveData().Forget();

                remoteResourceResolver.ApplyPreviewImage();
            }
            gameObject.SetActive(false);
        });

        pickerImage.onClick.AddListener(() =>
        {
            this.imgPicker.CallImagePicker(false);
        });
    }

    private void OnEnable()
    {
        if (RuntimeData.user.info.birthDay != null)
        {
            DateTime birthDay = DateTime.Parse(RuntimeData.user.info.birthDay);
            day.value = birthDay.Day;
            month.value = birthDay.Month;
            // For example, 1990 becomes index 72, because index 1 holds 1919.
            year.value = birthDay.Year - 1918;

            CheckDate();
            correctDate = birthDay <= DateTime.Now;
        }
        else
        {
            day.value = 0;
            month.value = 0;
            year.value = 0;
            month.targetGraphic.color = Color.white;
            day.targetGraphic.color = Color.white;
            year.targetGraphic.color = Color.white;
            correctDate = true;
        }
        weight.text = RuntimeData.user.info.weight.ToString();
        // Typed characters go through MyValidate, and any that it turns into '\0' are dropped.
        weight.onValidateInput += (input, charIndex, addedChar) => MyValidate(addedChar);
    }

    private char MyValidate(char charToValidate)
    {
        string dot = ".,";
        // Rejects a minus sign, a second '.' or ',' once the text already holds one, and any other
        // non-digit, so "72.5" is accepted but "72.5." is not.
        if (charToValidate == '-' || (dot.Contains(charToValidate) && weight.text.Count(c => dot.Contains(c)) > 0 || (!Char.IsDigit(charToValidate) && !dot.Contains(charToValidate))))
        {
            charToValidate = '\0';
        }

        return charToValidate;
    }

    public async void UploadImageLocalServer()
    {
        // Sends the preview texture as a JPG named from the user id, and goes on only if the
        // upload reports success.
        if (await Networking.Api.Auth.FacebookUpload(remoteResourceResolver.AvatarPreviewIconProperty.Value.texture.EncodeToJPG(), $"Test{RuntimeData.user.info.userId}.jpg"))
        {
            Debug.LogError("UploadImageLocalServer iconUrl: " + RuntimeData.user.info.iconUrl);

            // Caches the current avatar sprite under the user's icon URL, then saves the profile
            // with that URL.
            DownloadImageManager.Instance.Cache(RuntimeData.user.info.iconUrl, remoteResourceResolver.AvatarIconProperty.Value);

            // lưu data
            SaveData(RuntimeData.user.info.iconUrl).Forget();
        }
    }

    void Update()
    {
        // Choosing an image in the picker counts as a change.
        if (imgPicker.choosen)
        {
            applyChange.interactable = true;
        }

        OnDropDownClick(month, monthOpen, out monthOpen);
        OnDropDownClick(day, dayOpen, out dayOpen);
        OnDropDownClick(year, yearOpen, out yearOpen);
        OnDropDownClick(height, HeightOpen, out HeightOpen);

        if (!applyChange.interactable)
        {
            return;
        }

        // Refreshes the red highlight and correctDate only while there is something to apply.
        CheckDate();

        if (month.value == 0 || day.value == 0 || year.value == 0)
        {
            return;
        }

        // Despite their names, day_temp holds the zero-padded month and year_temp the zero-padded
        // day, which gives the MM/dd/yyyy order below.
        string day_temp = int.Parse(month.options[month.value].text) > 9 ? month.options[month.value].text : "0" + month.options[month.value].text;
        string year_temp = int.Parse(day.options[day.value].text) > 9 ? day.options[day.value].text : "0" + day.options[day.value].text;

        DateTime outDate;
        // A date that does not exist, such as "02/30/2001", fails to parse and turns the apply
        // button off.
        if (!DateTime.TryParseExact(day_temp + "/" + year_temp + "/" + year.options[year.value].text, "MM/dd/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out outDate))
        {
            applyChange.interactable = false;
        }
    }

    public void CheckDate()
    {
        // Null when any part is unset or the day is too large for the month, and in either case
        // the date counts as correct here.
        string birth_day = GetBirthDay();
        correctDate = true;
        if (birth_day == null)
        {
            return;
        }

        DateTime input_b_day = DateTime.Parse(birth_day);
        DateTime now = DateTime.Now;
        if (input_b_day > now)
        {
            month.targetGraphic.color = Color.red;
            day.targetGraphic.color = Color.red;
            year.targetGraphic.color = Color.red;
            correctDate = false;
            return;
        }

        month.targetGraphic.color = Color.white;
        day.targetGraphic.color = Color.white;
        year.targetGraphic.color = Color.white;
        correctDate = true;
    }

    public string GetBirthDay()
    {

        int _d = 0;
        if (day.value != 0)
        {
            // Reads the option text rather than using the index, so the blank option has no
            // effect.
            int.TryParse(day.options[day.value].text, out _d);
        }

        int _m = 0;
        if (month.value != 0)
        {
            int.TryParse(month.options[month.value].text, out _m);
        }

        int _y = 0;
        if (year.value != 0)
        {
            int.TryParse(year.options[year.value].text, out _y);
        }

        if (_m != 0 && _d != 0 && _y != 0)
        {
            // For example, 31 with month 4 exceeds DaysInMonth's 30, so the result is null.
            if (_d > DateTime.DaysInMonth(_y, _m))
            {
                return null;
            }
            return new DateTime(_y, _m, _d).ToString("yyyy-MM-dd");
        }
        return null;
    }

    private void refressData()
    {
        applyChange.interactable = false;
        this.Nickname.text = RuntimeData.user.info.nickname;
        this.PR.text = RuntimeData.user.info.introduction;
        weight.text = RuntimeData.user.info.weight.ToString();
        gender.value = RuntimeData.user.info.gender;
        if (RuntimeData.user.info.birthDay != null)
        {
            DateTime birthDay = WorldTimeAPI.Instance.ParseDateTime(RuntimeData.user.info.birthDay);
            day.value = birthDay.Day;
            month.value = birthDay.Month;
            // checkDataInDropDown skips the blank option, so 1919 gives 0 and the +1 moves it past
            // the blank.
            year.value = checkDataInDropDown(year, birthDay.Year) + 1;
        }
        else
        {
            day.value = 0;
            month.value = 0;
            year.value = 0;
        }
        // If the stored height matches no option, the count of all options is used as the index.
        height.value = checkDataInDropDown(height, RuntimeData.user.info.height);
    }

    private void PositiveValidate(InputField field)
    {
        if (String.IsNullOrEmpty(field.text))
        {
            return;
        }
        int testValue;
        // Text that does not parse leaves testValue at 0, so the field is kept.
        int.TryParse(field.text, out testValue);
        if (testValue <= -1)
        {
            field.text = string.Empty;
        }
    }

    private int checkDataInDropDown(Dropdown list, int targetValue)
    {
        // Counts the non-blank options before the first match; with no match it returns the count
        // of all non-blank options.
        int value = 0;
        foreach (var item in list.options)
        {
            if (item.text == "")
            {
                continue;
            }

            if (targetValue == int.Parse(item.text))
            {
                break;
            }
            value++;
        }
        return value;
    }

    private void OnDropDownClick(Dropdown dropdown, bool isOpen, out bool res)
    {
        // A dropdown with more than four children is taken as showing its list, which is snapped
        // only when the flag is still false.
        if (dropdown.transform.childCount > 4 && isOpen == false)
        {
            res = true;
            ScrollRect scroll = dropdown.GetComponentInChildren<ScrollRect>();
            // The +1 skips the content's first child so that the child for the selected value is
            // used.
            SnapToScroll(scroll.content.transform.GetChild(dropdown.value + 1).GetComponent<RectTransform>(), scroll);
        }
        else
        {
            res = isOpen;
        }
    }

    void SnapToScroll(RectTransform target, ScrollRect scroll)
    {
        RectTransform targetTrans = scroll.content;

        // Moves the content by the offset between its own position and the target's, both taken in
        // the scroll view's local space, which brings the target onto the content's former
        // position.
        targetTrans.anchoredPosition = (Vector2)scroll.transform.InverseTransformPoint(targetTrans.position)
            - (Vector2)scroll.transform.InverseTransformPoint(target.position);
    }

    private void CreateOneItem(UIScrollItemBase item)
    {
        var itemData = item.CurrentData as ItemDataIcon;
        var itemSprite = item as UIScrollItem;
        if (itemSprite)
        {
            itemSprite.SetDataSprite(itemData.sprite);
        }

        Debug.Log($"Create One Item {item}");
    }

    private void OnClickItem(int index)
    {
        Debug.Log($"Click Item {index}");
        // Only one grid item stays selected at a time.
        if (selectedIcon != null)
        {
            selectedIcon.UnSelect();
        }

        selectedIcon = scrollIcon.ListItems[index] as UIScrollItem;
        selectedIcon.Select();

        currentIndexSelect = index;
        SetDataSprite(AssetModels.Instance.UserIconList[currentIndexSelect]);
        remoteResourceResolver.LoadAvatarPreviewImage(AssetModels.Instance.UserIconList[currentIndexSelect]);
        // Clearing the picked path makes apply save directly instead of uploading.
        imgPicker.filePathNotSave = "";
        pickImageDef = true;
    }

    public void SetDataSprite(Sprite sp)
    {
        AvaIcon.sprite = sp;
        ChangeValue();
    }

    public int GetIcon()
    {
        return currentIndexSelect;
    }

    private void ChangeValue()
    {
        this.applyChange.interactable = true;
    }

    private List<string> createItems(float min, float max, float step)
    {
        List<string> temptList = new List<string>();
        for (float i = min; i <= max; i = i + step)
        {
            // Each value is rounded to one decimal, so whole steps give plain labels such as "1"
            // to "12".
            temptList.Add(Math.Round(i, 1, MidpointRounding.AwayFromZero).ToString());
        }
        return temptList;
    }

    public async UniTask SaveData(string url = null)
    {
        // An explicit URL, as passed after an upload, wins over the stored one; a chosen preset
        // icon then turns it to null.
        string urlI = url != null ? url : RuntimeData.user.info.iconUrl;

        urlI = pickImageDef ? null : urlI;

        PutUserInfoRequest.PutObject PutRequestData = new PutUserInfoRequest.PutObject()
        {
            Nickname = this.Nickname.text,
            Birthday = month.value == 0 || day.value == 0 || year.value == 0 ? null : new DateTime(int.Parse(year.captionText.text), int.Parse(month.captionText.text), int.Parse(day.captionText.text)).ToString("yyyy-MM-dd"),
            Weight = float.TryParse(weight.text.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out var parsedWeight) ? parsedWeight : (float)RuntimeData.user.info.weight,
            Height = int.Parse(height.captionText.text),
            Introduction = PR.text,
            Gender = gender.captionText.text == "男性" ? 1 : 0,
            NationalityId = RuntimeData.user.info.nationalityId,
            Title = "a",
            IconId = GetIcon(),
            IconURL = urlI
        };

        bool res = await Networking.Api.User.PutUserInfo(PutRequestData);

        if (res)
        {
            if (String.IsNullOrEmpty(url))
            {
                // The icon index is stored only for saves without an uploaded URL.
                PlayerPrefs.SetInt("ICON_INDEX", PutRequestData.IconId);
            }

            PlayerPrefs.SetString("AvaIconPath", urlI);
            PlayerPrefs.SetString("NICKNAME", PutRequestData.Nickname);
            FindObjectOfType<TemplateScreen>().updateData();
            // Avatar refreshes are sent only to the objects of whichever scene is active, and in
            // GameScene only to local players.
            if (SceneManager.GetActiveScene().name.CompareTo("HomeScene") == 0)
            {
                FindObjectOfType<HomeScreen>(true).UpdateAvatarGender();
            }
            if (SceneManager.GetActiveScene().name.CompareTo("GameScene") == 0)
            {
                FindObjectOfType<GameController>(true).UpdateAvatarGender();
                var players = FindObjectsOfType<BikePlayer>();
                foreach (var p in players)
                {
                    if (p.IsLocal)
                    {
                        p.UpdatePlayerGender();
                    }
                }
            }
        }
        else
        {
            Debug.Log("False to save data!");
        }
    }

    public void OpenPlayerDetail()
    {
        this.gameObject.SetActive(false);
        SingletonMonoBehaviour<ScreenManager>.Instance.OpenPlayerDetailScreen(true);
    }

    private void OnDisable()
    {
        // Whatever is unsaved is discarded: the pending file path is cleared and the preview goes
        // back to the committed avatar icon.
        applyChange.interactable = false;
        imgPicker.filePathNotSave = string.Empty;
        remoteResourceResolver.LoadAvatarPreviewImage(remoteResourceResolver.AvatarIconProperty.Value);
    }
}
