using System;
using MasterConverter;

namespace WELVOVEX
{
    // Master records as MasterConverter writes them: read-only structs, one per row of a master
    // sheet. A default record (Id 0) is not valid, so a failed lookup can be told apart.

    [Serializable]
    public struct MasterItem
    {
        public int Id;
        public string Name;
        public string Description;
        public string IconPath;
        public MasterItemType ItemType;
        public int Time;
        public int Condition;
        public float Value;
        public int ItemSkillId;
        public bool UseMany;
        public bool IsValid => Id > 0;
    }

    [Serializable]
    public struct MasterItemSkill
    {
        public int Id;
        public string EffectPath;
        public MasterTargetType Target;
        public bool IsValid => Id > 0;
    }

    [Serializable]
    public struct MasterRank
    {
        public int Id;
        public string Symbol;
        public int RankPoint;
        public string ImgPath;
        public bool IsValid => Id > 0;
    }

    [Serializable]
    public struct MasterStoreBicycle
    {
        public int Id;
        public int Price;
        public string ImgPath;
        public bool IsHide;
        public bool IsValid => Id > 0;
    }

    [Serializable]
    public struct MasterStoreShirt
    {
        public int Id;
        public int Price;
        public string ImgPath;
        public bool IsHide;
        public bool IsValid => Id > 0;
    }

    [Serializable]
    public struct MasterStoreHelmet
    {
        public int Id;
        public int Price;
        public string ImgPath;
        public bool IsHide;
        public bool IsValid => Id > 0;
    }

    [Serializable]
    public struct MasterStorePoint
    {
        public int Id;
        public int Price;
        public int Point;
        public string IconPath;
        public bool IsValid => Id > 0;
    }

    /// <summary>
    /// A rider model: the character id the server stores and the asset paths of its parts.
    /// </summary>
    [Serializable]
    public struct MasterCharacter
    {
        public int Id;
        public int MasterCharacterId;
        public string Name;
        public string BodyMaterialPath;
        public string BikeMaterialPath;
        public string IconPath;
        public bool IsValid => Id > 0;
    }

    [Serializable]
    public struct MasterUserIcon
    {
        public int Id;
        public string ImgPath;
        public bool IsValid => Id > 0;
    }

    public enum MasterItemType
    {
        None,
        Boost,
        Shield,
        SlowDown,
        SlowDown1st,
        BlockView,
    }

    public enum MasterTargetType
    {
        None,
        MyBicycle,
        RivalSide,
    }

    /// <summary>
    /// Kinds of user; compared with the int RuntimeData.user.type. A rider is 0 (the type a
    /// signed-in user has), a passenger only watches (the spectator's type).
    /// </summary>
    public static class MasterUserType
    {
        public const int Cyclist = 0;
        public const int Passenger = 1;
    }
}
