/*
 * Builds a map of doll markers and the relation lines between them from a RelationMapDefine, using
 * objects allocated by the Encyclopedia, then refreshes them each frame. BuildRelationMap must run
 * first: it clears old objects, creates one MapDoll per doll definition, then one MapRelation per
 * relation definition, and wires each line to its two dolls by basic ID. Update reads the
 * Encyclopedia's display state. In the map state, every doll and line is shown and repositioned.
 * In the doll-detail state, only the focused doll, its related dolls and their lines stay active.
 * A relation ID is an index into Relations, matching the definition's relation order.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DollRelationMap
{
    public class RelationMap : MonoBehaviour
    {
        [SerializeField] private Encyclopedia _EncPedia;
        [SerializeField] private Transform _DollsParent;
        [SerializeField] private Transform _RelationsParent;

        public Encyclopedia EncPedia { get { return _EncPedia; } }
        public Transform DollsParent { get { return _DollsParent; } }
        public Transform RelationsParent { get { return _RelationsParent; } }

        public List<MapDoll> Dolls { get; private set; }
        /// <summary>
        /// This is a linear search. It returns null before the first build or when no doll has the
        /// ID, and the first match when IDs repeat.
        /// </summary>
        public MapDoll GetDollByBasicID(int _basicID)
        {
            if (Dolls == null)
            {
                return null;
            }
            return Dolls.FirstOrDefault(_d => { return _d.Define.BasicID == _basicID; });
        }

        /// <summary>
        /// For a center doll, collects the indexes of the relations that touch it and the basic ID
        /// of the doll at the other end of each. Both lists share one order, so _dolls[k] belongs
        /// to _relations[k].
        /// </summary>
        public void GetRelatedDolls(int _centerDollBasicID, out List<int> _relations, out List<int> _dolls)
        {
            _relations = new List<int>();
            _dolls = new List<int>();

            List<int> allRelations = EncPedia.RelationMapDefine.GetDollRelatedRelationID(_centerDollBasicID);

            foreach (int _relationID in allRelations)
            {
                // Skips IDs with no built line. With four lines, ID 5 is dropped; before any
                // build, Relations is null and both lists stay empty.
                if (Relations != null && Relations.Count > _relationID)
                {
                    var relation = Relations[_relationID];

                    _relations.Add(_relationID);

                    int relatedDollID = 0;

                    // The center can sit on either end. When A is not the center, B is taken as
                    // the center; a relation from doll 3 to doll 3 adds 3 as its own related doll.
                    if (relation.Define.BasicID_A == _centerDollBasicID)
                    {
                        relatedDollID = relation.Define.BasicID_B;
                    }
                    else
                    {
                        relatedDollID = relation.Define.BasicID_A;
                    }

                    _dolls.Add(relatedDollID);
                }
            }
        }

        public List<MapRelation> Relations { get; private set; }

        /// <summary>
        /// Relies on basic IDs being unique among the dolls, since each relation finds its ends by
        /// the first matching ID.
        /// </summary>
        public void BuildRelationMap(RelationMapDefine _define)
        {
            ClearRelationMap();

            Dolls = new List<MapDoll>();

            for (int i = 0; i < _define.Dolls.Count; i++)
            {
                MapDoll newDoll = EncPedia.AllocateMapDoll();

                newDoll.transform.SetParent(DollsParent);
                newDoll.transform.localScale = Vector3.one;
                // The name is the list index, which matches the definition's index in
                // _define.Dolls.
                newDoll.name = i.ToString();

                newDoll.SetDollDefine(_define.Dolls[i]);

                Dolls.Add(newDoll);
            }

            // Relations is still null or the cleared list at this point, so only the dolls are
            // positioned here.
            UpdateDollAndRelation();

            Relations = new List<MapRelation>();

            for (int i = 0; i < _define.Relations.Count; i++)
            {
                MapRelation newRelation = EncPedia.AllocateMapRelation();

                newRelation.transform.SetParent(RelationsParent);
                newRelation.transform.localScale = Vector3.one;
                newRelation.name = i.ToString();

                // The line is added before the doll check so its list index always equals i. This
                // keeps relation IDs aligned with definition indexes even when a relation names a
                // missing doll; that line is left without a definition.
                Relations.Add(newRelation);

                MapDoll doll_a = GetDollByBasicID(_define.Relations[i].BasicID_A);
                MapDoll doll_b = GetDollByBasicID(_define.Relations[i].BasicID_B);

                if (doll_a == null || doll_b == null)
                {
                    continue;
                }

                Relations[i].SetRelationDefine(_define.Relations[i], doll_a, doll_b);
            }
        }

        /// <summary>
        /// Destroys every allocated doll and line and empties both lists, which stay non-null
        /// afterwards. Unity carries out Destroy at the end of the frame.
        /// </summary>
        public void ClearRelationMap()
        {
            if (Dolls != null)
            {
                for (int i = 0; i < Dolls.Count; i++)
                {
                    if (Dolls[i] != null)
                    {
                        Destroy(Dolls[i].gameObject);
                    }
                }

                Dolls.Clear();
            }

            if (Relations != null)
            {
                for (int i = 0; i < Relations.Count; i++)
                {
                    if (Relations[i] != null)
                    {
                        Destroy(Relations[i].gameObject);
                    }
                }

                Relations.Clear();
            }
        }

        /// <summary>
        /// Applies the current display state every frame, so a state change shows on the next frame
        /// without a separate call.
        /// </summary>
        void Update()
        {
            UpdateDollAndRelation();
        }

        private void UpdateDollAndRelation()
        {
            if (EncPedia.CurrentState == Encyclopedia.DisplayStates.RelationMap)
            {
                UpdateRelationMap();
            }
            else if (EncPedia.CurrentState == Encyclopedia.DisplayStates.DollDetail)
            {
                UpdateDollDetail();
            }
        }

        private void UpdateRelationMap_Editable()
        {
            if (Dolls != null)
            {
                for (int i = 0; i < Dolls.Count; i++)
                {
                    Dolls[i].gameObject.SetActive(true);

                    Dolls[i].SetDollDefine(EncPedia.RelationMapDefine.Dolls[i]);
                }
            }

            if (Relations != null)
            {
                for (int i = 0; i < Relations.Count; i++)
                {
                    Relations[i].gameObject.SetActive(true);

                    DollRelationDefine relationDefine = EncPedia.RelationMapDefine.Relations[i];

                    MapDoll doll_a = GetDollByBasicID(relationDefine.BasicID_A);
                    MapDoll doll_b = GetDollByBasicID(relationDefine.BasicID_B);

                    if (doll_a == null || doll_b == null)
                    {
                        continue;
                    }

                    Relations[i].SetRelationDefine(relationDefine, doll_a, doll_b);
                }
            }
        }

        /// <summary>
        /// Reactivates anything the detail view hid. Dolls are moved before lines recompute, so
        /// each line is placed against its dolls' current positions.
        /// </summary>
        private void UpdateRelationMap()
        {
            if (Dolls != null)
            {
                for (int i = 0; i < Dolls.Count; i++)
                {
                    Dolls[i].gameObject.SetActive(true);

                    Dolls[i].UpdateDollPosition(Dolls[i].Define.MapPosition);
                }
            }

            if (Relations != null)
            {
                for (int i = 0; i < Relations.Count; i++)
                {
                    Relations[i].gameObject.SetActive(true);

                    Relations[i].UpdateRelationPositionAndRotation();
                }
            }
        }

        private void UpdateDollDetail()
        {
            var focusedDoll = GetDollByBasicID(EncPedia.NowFocusingDollBasicID);

            List<int> relationIDs;
            List<int> dollIDs;

            GetRelatedDolls(focusedDoll.Define.BasicID, out relationIDs, out dollIDs);

            if (Dolls != null)
            {
                for (int i = 0; i < Dolls.Count; i++)
                {
                    bool isRelatedDoll = dollIDs.Contains(Dolls[i].Define.BasicID) || Dolls[i].Define.BasicID == EncPedia.NowFocusingDollBasicID;

                    if (isRelatedDoll == false)
                    {
                        Dolls[i].gameObject.SetActive(false);
                    }
                    else
                    {
                        Dolls[i].gameObject.SetActive(true);

                        Dolls[i].UpdateDollPosition(Dolls[i].Define.MapPosition);
                    }
                }
            }

            if (Relations != null)
            {
                for (int i = 0; i < Relations.Count; i++)
                {
                    // i is the line's index, the same value GetRelatedDolls returns as a relation
                    // ID.
                    bool isRelatedRelation = relationIDs.Contains(i);

                    if (isRelatedRelation == false)
                    {
                        Relations[i].gameObject.SetActive(false);
                    }
                    else
                    {
                        Relations[i].gameObject.SetActive(true);

                        Relations[i].UpdateRelationPositionAndRotation();
                    }
                }
            }


        }
    }
}
