/*
 * Makes the SDK's loudest-speaker reports steadier by counting them in batches of five, and raises
 * MaxVoiceUserChanged only when the chosen user differs from the last one. The constructor
 * subscribes to the manager's notification. Each report goes through GetMaxVioceSpeaker, whose
 * counting fields persist across calls.
 */
using System.Collections.Generic;

namespace VideoChatRoom.WPF
{
    /// <summary>
    /// 校准最大声音用户，有误差（前后最多差0.5s of speaking) .因为SDK中>0.5s才回调一次。
    /// </summary>
    class MaxVioceSpeaker
    {
        /// <summary>
        /// Highest count in the current batch. It is reset only after a batch yields a single
        /// winner, so it carries over after a tie.
        /// </summary>
        int maxCount = 0;

        string lastMaxVoiceUserID;

        SOLTADEX.Passive.IMultimediaManager MultimediaManager;
        public event ESBasic.CbGeneric<string> MaxVoiceUserChanged;

        public MaxVioceSpeaker(SOLTADEX.Passive.IMultimediaManager mgr)
        {
            this.MultimediaManager = mgr;
            MultimediaManager.MaxVoiceSpeakerNotified += new ESBasic.CbGeneric<string,int>(MultimediaManager_MaxVoiceSpeakerNotified);
        }

        void MultimediaManager_MaxVoiceSpeakerNotified(string speakerId ,int decibel)
        {
            string tempUser;
            bool r = GetMaxVioceSpeaker(speakerId,out tempUser);
            if (r)
            {
                // After five null reports in a row, the result is null, so listeners can receive
                // null when the previous user was not null.
                if (tempUser != lastMaxVoiceUserID)
                {
                    this.lastMaxVoiceUserID = tempUser;
                    if (this.MaxVoiceUserChanged != null)
                    {
                        this.MaxVoiceUserChanged(this.lastMaxVoiceUserID);
                    }
                }
            }

        }

        int speakerCount = 0;
        int nullCount = 0;
        ESBasic.ObjectManagement.Managers.ObjectManager<string, int> countManager = new ESBasic.ObjectManagement.Managers.ObjectManager<string, int>();

        bool GetMaxVioceSpeaker(string _speakerId, out string userID)
        {
            // Counts consecutive null reports, so a null report yields a true result when it is
            // the fifth in a row.
            userID = null;
            if (_speakerId == null)
            {
                nullCount++;
                if (nullCount == 5)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            // Any real speaker restarts the run of nulls. A sixth null in a row returns false.
            nullCount = 0;
            speakerCount++;
            countManager.Add(_speakerId, countManager.Get(_speakerId) + 1);

            if (speakerCount != 5)
            {
                return false;
            }

            // This is reset before the tie check, so every fifth non-null report closes a batch
            // even when no winner is chosen.
            speakerCount = 0;

            System.Collections.Generic.List<string> maxList = new System.Collections.Generic.List<string>();
            foreach (string key in countManager.GetKeyList())
            {
                int num = countManager.Get(key);

                if (num == maxCount)
                {
                    maxList.Add(key);
                }
                if (num > maxCount)
                {
                    maxList.Clear();
                    maxCount = num;
                    maxList.Add(key);
                }
            }

            // On a tie the counts are kept, so the next five reports add to them. For example,
            // A,A,B,B,C gives A=2 and B=2, and the method returns false.
            if (maxList.Count > 1)
            {
                return false;
            }

            // For example, A,B,A,C,A gives A=3, B=1 and C=1, so A is returned and all counts start
            // over.
            maxCount = 0;
            countManager.Clear();

            userID = maxList[0];
            return true;
        }

    }

}
