using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

public class PlayerInfo : MonoBehaviour
	{
        // 카테고리별, 레벨별 점수를 저장한다. 
        private List<ScoreData>[] m_lstScores = new List<ScoreData>[GameDB.m_layoutNames.Length];

        // --------------------------------------------------------------------
        // 생성자 : 생성자에서는 Unity 가 지원하는 API 를 사용할 수 없다.
        // 예로들면, PlayerPrefs 같은 것은 사용할 수 없다. 
        // --------------------------------------------------------------------
        private PlayerInfo()
        {
            // 타일 레이아웃의 개수만큼, 레벨별 성적 객체를 생성한다.
            for (int i=0; i < m_lstScores.Length; i++)
            {
                m_lstScores[i] = new List<ScoreData>();
            }
        }

        // --------------------------------------------------------------------
        // 싱글톤 : 클래스의 인스턴스는 단 하나만 얻을 수 있다.
        // --------------------------------------------------------------------
        private static PlayerInfo m_instance = null;
        public static PlayerInfo GetInstance()
        {
            if (m_instance == null)
            {
                m_instance = GameObject.Find("PlayerInfo").GetComponent<PlayerInfo>();
                m_instance.LoadAllScoreData();
            }
            return m_instance;
        }

        // --------------------------------------------------------------------
        // 유니티 : Start 메소드
        // --------------------------------------------------------------------
        void Start()
        {
            PlayerInfo.GetInstance();
        }
        
        // -------------------------- 점수 정보를 파일로 저장하기 ------------

        // --------------------------------------------------------------------
        // 해당 카테고리의 점수 파일명 얻기
        // --------------------------------------------------------------------
        private string GetScoreDataSaveFileName(int nCategoryIndex)
        {
            return GameUtil.GetSaveFileNameWithPath(GameDB.m_layoutNames[nCategoryIndex] + ".sav");
        }

        // --------------------------------------------------------------------
        // 해당 카테고리의 임시 점수 파일명 얻기
        // --------------------------------------------------------------------
        private string GetScoreDataTempSaveFileName(int nCategoryIndex)
        {
            return GameUtil.GetSaveFileNameWithPath(GameDB.m_layoutNames[nCategoryIndex] + ".tmp");
        }

        // --------------------------------------------------------------------
        // 파일로부터 모든 레벨의 점수 읽기
        // --------------------------------------------------------------------
        private void LoadAllScoreData()
        {
            // 전 카테고리에 대해 반복
            for (int i=0; i < m_lstScores.Length; i++)
            {
                // 점수 저장파일이 없는 경우, 생생된 뒤 처음 실행한 경우라고 간주할 수 있다.
                string url = GetScoreDataSaveFileName(i);
                if (File.Exists(url))
                {
                    BinaryFormatter bf = new BinaryFormatter();
                    using (FileStream file = File.Open(url, FileMode.Open))
                        m_lstScores[i] = (List<ScoreData>)bf.Deserialize(file);
                }
            }
        }

        // --------------------------------------------------------------------
        // 모든 레벨의 점수를 파일로 저장하기
        // --------------------------------------------------------------------
        private void SaveAllScoreData()
        {
            // 전 카테고리에 대해 반복
            for (int i = 0; i < m_lstScores.Length; i++)
            {
                SaveScoreData(i);
            }
        }

        // --------------------------------------------------------------------
        // 해당 카테고리의 레벨 점수를 파일로 저장하기
        // --------------------------------------------------------------------
        private void SaveScoreData(int nCategoryIndex)
        {
            string tempUrl = GetScoreDataTempSaveFileName(nCategoryIndex);

            // Step 1 : 해당 카테고리의 임시 파일을 생성하여 저장한다.
            BinaryFormatter bf = new BinaryFormatter();
            using (FileStream file = File.Create(tempUrl))
                bf.Serialize(file, m_lstScores[nCategoryIndex]);

            // Step 2 : 정상이라면, 기존 파일을 지운다. 
            RemoveScoreDataSaveFile(nCategoryIndex);

            // Step 3 : 임시파일을 저장 파일로 새롭게 지정한다. 
            File.Move(tempUrl, GetScoreDataSaveFileName(nCategoryIndex));
        }
        
        // --------------------------------------------------------------------
        // 모든 카테고리의 레벨 점수 초기화하기
        // --------------------------------------------------------------------
        public void ResetAllScoreData()
        {
            for (int i=0; i < m_lstScores.Length; i++)
            {
                ResetScoreData(i);
            }
        }

        // --------------------------------------------------------------------
        // 해당 카테고리의 레벨 점수 초기화하기
        // --------------------------------------------------------------------
        public void ResetScoreData(int nCategoryIndex)
        {
            // 점수 정보를 모두 비운 뒤, 저장한다.
            m_lstScores[nCategoryIndex].Clear();
            SaveScoreData(nCategoryIndex);
        }

        // --------------------------------------------------------------------
        // 해당 카테고리의 점수 저장파일이 존재하는 지 여부
        // --------------------------------------------------------------------        
        public bool ScoreDataSaveFileExist(int nCategoryIndex)
        {
            return File.Exists(GetScoreDataSaveFileName(nCategoryIndex));
        }

        // --------------------------------------------------------------------
        // 해당 카테고리의 점수파일 지우기
        // --------------------------------------------------------------------
        private void RemoveScoreDataSaveFile(int nCategoryIndex)
        {
            File.Delete(GetScoreDataSaveFileName(nCategoryIndex));
        }

        // --------------------------------------------------------------------
        // 해당 레벨의 점수 얻기
        // --------------------------------------------------------------------
        public ScoreData GetScoreData(int nCategoryIndex, int nLevelIndex)
        {
            int nScoreIndex = GetScoreDataIndex(nCategoryIndex,nLevelIndex);
            if (nScoreIndex != -1)
            {
                return m_lstScores[nCategoryIndex][nScoreIndex];
            }
            return null;
        }

        // --------------------------------------------------------------------
        // 해당 레벨의 점수 리스트 인덱스 얻기 - 클리어 했으면 인덱스를 얻을 수 있다.
        // 클리어 하지 않았다면 -1
        // --------------------------------------------------------------------
        private int GetScoreDataIndex(int nCategoryIndex, int nLevelIndex)
        {
             for (int i=0; i < m_lstScores[nCategoryIndex].Count; i++)
            {
                ScoreData p = m_lstScores[nCategoryIndex][i];
                if (p.m_nLevel == nLevelIndex)
                {
                    return i;
                }
            }
            return -1;
        }

        // --------------------------------------------------------------------
        // 해당 레벨의 신규 점수 정보 추가하기
        // --------------------------------------------------------------------
        public bool AddScoreData(int nCategoryIndex, ScoreData newScore)
        {
            // 새로운 점수가 레벨의 점수 리스트에 없는 경우, 새로이 삽입한다. 
            int nOldScoreIndex = GetScoreDataIndex(nCategoryIndex, newScore.m_nLevel);
            if (nOldScoreIndex == -1)
            {
                // 가장 큰 레벨의 뒤에 삽입한다. 
                if (m_lstScores[nCategoryIndex].Count == 0 || m_lstScores[nCategoryIndex][m_lstScores[nCategoryIndex].Count - 1].m_nLevel < newScore.m_nLevel)
                {
                    m_lstScores[nCategoryIndex].Add(newScore);
                }
                else
                {
                    // 리스트의 중간에 삽입한다. 
                    for (int i = 0; i < m_lstScores[nCategoryIndex].Count; i++)
                    {
                        ScoreData d = m_lstScores[nCategoryIndex][i];
                        if (d.m_nLevel > newScore.m_nLevel)
                        {
                            m_lstScores[nCategoryIndex].Insert(i, newScore);
                            break;
                        }
                    }
                }
                SaveScoreData(nCategoryIndex);
                return true;
            }

            // 기존 점수가 존재하는 경우, [별 갯수/점수] 를 비교한다.
            else if (m_lstScores[nCategoryIndex][nOldScoreIndex].m_nStarCount < newScore.m_nStarCount
                || (m_lstScores[nCategoryIndex][nOldScoreIndex].m_nStarCount == newScore.m_nStarCount &&
                m_lstScores[nCategoryIndex][nOldScoreIndex].m_nUserScore < newScore.m_nUserScore))
            {
                m_lstScores[nCategoryIndex][nOldScoreIndex] = newScore;
                SaveScoreData(nCategoryIndex);
                return true;
            }

            // 신규 점수로 갱신하지 않은 경우
            return false;
        }

        // --------------------------------------------------------------------
        // 해당 카테고리에서 클리어한 레벨 수
        // --------------------------------------------------------------------
        public int  GetClearLevelCount(int nCategoryIndex)
        {
            return m_lstScores[nCategoryIndex].Count;
        }

        // --------------------------------------------------------------------
        // 전체 카테고리에서 클리어한 레벨 수
        // --------------------------------------------------------------------
        public int GetTotalClearLevelCount()
        {
            int nClear = 0;
            for (int i=0; i < m_lstScores.Length; i++)
            {
                nClear += m_lstScores[i].Count;
            }

            return nClear;
        }

        // --------------------------------------------------------------------
        // 해당 카테고리에서 획득한 별 합계
        // --------------------------------------------------------------------
        public int GetGainStarCount(int nCategoryIndex)
        {
            int nStar = 0;
            for (int j = 0; j < m_lstScores[nCategoryIndex].Count; j++)
            {
                nStar += m_lstScores[nCategoryIndex][j].m_nStarCount;
            }
            return nStar;
        }
	}
