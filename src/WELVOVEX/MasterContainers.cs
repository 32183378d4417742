/*
 * Holds master sheets as ScriptableObject containers. Each concrete class fixes the row type and
 * tells the base how to read a row's id, and the base builds the id lookup the first time it is
 * read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MasterConverter;
using UnityEngine;

namespace WELVOVEX
{
    /// <summary>
    /// A master sheet as an asset: its rows (DataList) and, built on first use, the rows by id.
    /// </summary>
    public abstract class MasterContainerBase<T> : ScriptableObject, IMasterContainer
    {
        public T[] DataList = new T[0];

        private Dictionary<int, T> idIndexer;

        /// <summary>
        /// GroupBy keeps every id once, and First takes the earliest row in DataList order, so ids
        /// [3, 5, 3] give a lookup of 3 to the first row and 5 to its row, with no exception on
        /// duplicates. Once built the dictionary is cached and nothing here rebuilds it, so
        /// DataList changes after the first read are not reflected.
        /// </summary>
        public IReadOnlyDictionary<int, T> IdIndexer => idIndexer ??= DataList.GroupBy(GetId).ToDictionary(x => x.Key, x => x.First());

        protected abstract int GetId(T data);
    }

    /// <summary>
    /// Every concrete container keys its rows by the row's Id field.
    /// </summary>
    public class MasterItemContainer : MasterContainerBase<MasterItem> { protected override int GetId(MasterItem data) => data.Id; }
    public class MasterItemSkillContainer : MasterContainerBase<MasterItemSkill> { protected override int GetId(MasterItemSkill data) => data.Id; }
    public class MasterRankContainer : MasterContainerBase<MasterRank> { protected override int GetId(MasterRank data) => data.Id; }
    public class MasterStoreBicycleContainer : MasterContainerBase<MasterStoreBicycle> { protected override int GetId(MasterStoreBicycle data) => data.Id; }
    public class MasterStoreShirtContainer : MasterContainerBase<MasterStoreShirt> { protected override int GetId(MasterStoreShirt data) => data.Id; }
    public class MasterStoreHelmetContainer : MasterContainerBase<MasterStoreHelmet> { protected override int GetId(MasterStoreHelmet data) => data.Id; }
    public class MasterStorePointContainer : MasterContainerBase<MasterStorePoint> { protected override int GetId(MasterStorePoint data) => data.Id; }
    public class MasterCharacterContainer : MasterContainerBase<MasterCharacter> { protected override int GetId(MasterCharacter data) => data.Id; }
    public class MasterUserIconContainer : MasterContainerBase<MasterUserIcon> { protected override int GetId(MasterUserIcon data) => data.Id; }
}
