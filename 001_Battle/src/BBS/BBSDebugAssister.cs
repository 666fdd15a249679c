/*
 * A Unity component holding inspector-editable quest, difficulty, event, story, board-id and
 * reply-index settings. It also has timing and character-inspection helpers whose bodies are
 * empty, so calling them has no effect.
 */
using UnityEngine;

namespace BBS
{
    public class BBSDebugAssister : MonoBehaviour
    {
        public bool IsFocusDebug = false;
		public int QuestId = 1;
		public GameDataManager.QuestType QuestType = GameDataManager.QuestType.QUEST;
		public int DifficultyID = 1;
		public GameDataManager.EventType EventType = GameDataManager.EventType.None;
		public int StoryID = 1;

		public int BID = 329;
		public int ReplyIndex = 10;

		public void DebugMode()
        {
        }

		public static void StartTimeCount(){
		}

		static float startTime;
		static float endTime;

		public static void EndTimeCount(MonoBehaviour mono = null){
		}

		public static void EndTimeCount(string message){
		}

		public static void ViewCharData(char c){
		}

		public static void ViewCharData(string str){
		}
    }
}
