/*
 * Draws the craft board's connections as UI objects. MakeLine clears the old line objects through
 * the shared JobcraftObject, then walks every job pair in JobcraftDataManager's craftJobDataDic
 * twice. The first pass draws a line per connected pair, choosing a prefab from the two jobs'
 * statuses. The second pass builds a hidden, wider allocation area for pairs whose ends both have
 * status 0 or 1. New objects are parented under roots held by JobcraftObject and recorded in its
 * lineObjDic or allocationLineList.
 */
using System.Collections.Generic;
using UnityEngine;

public class CraftBoardLineMaker : MonoBehaviourCustom
{
        /// <summary>
        /// Maps a line type to its prefab (0, 1 or 2); any other type leaves the result null.
        /// </summary>
        private GameObject GetLinePrefab(int type)
        {
            var objects = SingletonMonoBehaviour<JobcraftObject>.Instance;
            GameObject prefab = null;
            switch(type)
            {
                case 0:
                    prefab = objects.ReleaseLinePre;
                    break;
                case 1:
                    prefab = objects.UnReleaseLinePre;
                    break;
                case 2:
                    prefab = objects.BrankLinePre;
                    break;
            }
            return prefab;
        }

        public void MakeLine()
        {
            // Old lines are removed first so repeated calls do not stack duplicates on the board.
            SingletonMonoBehaviour<JobcraftObject>.Instance.DeleteLineObj();
            MakeAllLine();
            MakeAllocationAreaAll();
        }

        /// <summary>
        /// Combines two job statuses into a line type, checked in order: (0,1) gives 0, (2,1) gives
        /// 1, (2,2) gives 2, and (1,3) gives 2. Pairs matching no branch, such as (0,0) or (1,0),
        /// keep the default 0.
        /// </summary>
        private int GetLineType(int status1, int status2)
        {
            int type = 0;
            if(status1 == 0 && status2 == 1)
                type = 0;
            else if(status1 == 0 && status2 == 2)
                type = 1;
            else if(status1 == 1 && status2 == 1)
                type = 0;
            else if(status1 == 1 && status2 == 2)
                type = 1;
            else if(status1 == 2 && status2 == 1)
                type = 1;
            else if(status1 == 2 && status2 == 2)
                type = 2;
            else if(status1 == 3 || status2 == 3)
                type = 2;
            return type;
        }

        private void MakeAllLine()
        {
            var jobDic = SingletonMonoBehaviour<JobcraftDataManager>.Instance.craftJobDataDic;
            foreach(int id in jobDic.Keys)
            {
                // The loop ends at the first key that is not below the entry count; with keys
                // 0,1,2,5 and four entries, it stops at 5.
                if(id >= jobDic.Count)
                    break;

                CraftJobData from = jobDic[id];
                for(int i = 0; i < from.connectIdList.Count; i++)
                {
                    int connectId = from.connectIdList[i];
                    // Links to a lower or equal id are skipped, so a pair listed by both ends is
                    // drawn once, from the lower id.
                    if(connectId <= id)
                        continue;

                    CraftJobData to = jobDic[connectId];
                    int lineType = GetLineType(from.status, to.status);
                    MakeLine(from.parentLocalPos, to.parentLocalPos, GetLinePrefab(lineType));
                }
            }
        }

        /// <summary>
        /// Stretches one prefab between two local positions: centre at the midpoint, Z rotation
        /// from Atan2 in degrees, width equal to the distance plus 30. For (0,0) to (100,0), that
        /// gives centre (50,0), angle 0 and width 130.
        /// </summary>
        private void MakeLine(Vector3 pos1, Vector3 pos2, GameObject prefab)
        {
            Vector3 diff = pos2 - pos1;
            Vector3 center = pos1 + diff / 2f;
            float angle = Mathf.Atan2(pos2.y - pos1.y, pos2.x - pos1.x) * 180f / Mathf.PI;

            GameObject line = GameObject.Instantiate(prefab);
            line.transform.SetParent(SingletonMonoBehaviour<JobcraftObject>.Instance.LineObjRoot.transform);
            line.transform.localEulerAngles = new Vector3(0, 0, angle);
            line.transform.localScale = Vector3.one;

            RectTransform rect = line.GetComponent<RectTransform>();
            rect.localPosition = center;
            Vector2 size = rect.sizeDelta;
            size.x = Mathf.Sqrt(diff.x * diff.x + diff.y * diff.y) + 30f;
            rect.sizeDelta = size;

            var lineObjDic = SingletonMonoBehaviour<JobcraftObject>.Instance.lineObjDic;
            // The key is the dictionary's count at insertion, so entries are numbered in creation
            // order.
            lineObjDic.Add(lineObjDic.Count, line);
        }

        private void MakeAllocationAreaAll()
        {
            var jobDic = SingletonMonoBehaviour<JobcraftDataManager>.Instance.craftJobDataDic;
            foreach(int id in jobDic.Keys)
            {
                if(id >= jobDic.Count)
                    break;

                CraftJobData from = jobDic[id];
                for(int i = 0; i < from.connectIdList.Count; i++)
                {
                    int connectId = from.connectIdList[i];
                    if(connectId <= id)
                        continue;

                    CraftJobData to = jobDic[connectId];
                    // Only pairs whose ends both have status 0 or 1 get an area.
                    if(!CheckAllocationArea(from.status, to.status))
                        continue;

                    // Uses the 'from' job's openable types when it has status 0; otherwise it uses
                    // the 'to' job's list.
                    List<int> jobTypeList = from.status == 0 ? from.canOpenJobTypeList : to.canOpenJobTypeList;
                    MakeAllocationArea(from.parentLocalPos, to.parentLocalPos, SingletonMonoBehaviour<JobcraftObject>.Instance.AllocationAreaPre, jobTypeList);
                }
            }
        }

        private bool CheckAllocationArea(int status1, int status2)
        {
            bool isOpen1 = status1 == 0 || status1 == 1;
            bool isOpen2 = status2 == 0 || status2 == 1;
            return isOpen1 && isOpen2;
        }

        /// <summary>
        /// Uses the same placement maths as the line builder, but with 170 added to the width and
        /// the MaskObjRoot parent.
        /// </summary>
        private void MakeAllocationArea(Vector3 pos1, Vector3 pos2, GameObject prefab, List<int> jobTypeList)
        {
            Vector3 diff = pos2 - pos1;
            Vector3 center = pos1 + diff / 2f;
            float angle = Mathf.Atan2(pos2.y - pos1.y, pos2.x - pos1.x) * 180f / Mathf.PI;

            GameObject area = GameObject.Instantiate(prefab);
            area.transform.SetParent(SingletonMonoBehaviour<JobcraftObject>.Instance.MaskObjRoot.transform);
            area.transform.localEulerAngles = new Vector3(0, 0, angle);
            area.transform.localScale = Vector3.one;

            RectTransform rect = area.GetComponent<RectTransform>();
            rect.localPosition = center;
            Vector2 size = rect.sizeDelta;
            size.x = Mathf.Sqrt(diff.x * diff.x + diff.y * diff.y) + 170f;
            rect.sizeDelta = size;

            AllocationLineData lineData = new AllocationLineData();
            // The list is stored by reference, so it stays shared with the job it came from.
            lineData.jobTypeList = jobTypeList;
            lineData.obj = area;
            // Areas start inactive; other code reads allocationLineList to show them.
            area.SetActive(false);
            SingletonMonoBehaviour<JobcraftObject>.Instance.allocationLineList.Add(lineData);
        }
}
