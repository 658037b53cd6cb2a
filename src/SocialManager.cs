/*
 * Keeps one small persisted record of whether the player has dealt with the review prompt, and
 * opens store pages chosen by the marketplace that AppMediator reports. GetInstance finds the
 * scene object named SocialManager and loads social.sav through BinaryFormatter on first use,
 * falling back to defaults when no file exists. OpenReviewPage and UserIgnoreReview both set the
 * same flag and write it back with a temp-file-then-rename save, so userConnectReviewPage stays
 * true on later launches. OpenMoreGame only opens a store page and leaves the saved data as it is.
 */
using System;
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

public class SocialManager : MonoBehaviour
	{
        // --------------------------------------------------------------------
        // 구조체 : 세이브 파일 데이터
        // --------------------------------------------------------------------
        [System.Serializable]   // 시리얼라이즈 가능하도록 하기 위함
		public class SaveData
        {
            /// <summary>
            /// Set to true by both OpenReviewPage and UserIgnoreReview; within this class only
            /// Reset sets it back to false.
            /// </summary>
            public bool m_bUserConnnectReviewPage;      // 리뷰 페이지 접속 여부 플래그
            /// <summary>
            /// All fields of SaveData are written by BinaryFormatter into social.sav, so renaming,
            /// removing or retyping any of them changes the stored layout and can stop files
            /// written earlier from deserializing.
            /// </summary>
            public int m_nDummy0;                       // 추후 확장 가능하도록 여유 있게 추가함
            public int m_nDummy1;
            public int m_nDummy2;
            public int m_nDummy3;
            public int m_nDummy4;
            public bool m_bDummy0;
            public bool m_bDummy1;
            public bool m_bDummy2;
            public bool m_bDummy3;
            public bool m_bDummy4;

            // --------------------------------------------------------------------
            // 초기화
            // --------------------------------------------------------------------
			public SaveData()
            {
                // Every new SaveData starts from the same values Reset writes, so a fresh instance
                // and a reset one hold identical data.
                Reset();
            }

            // --------------------------------------------------------------------
            // 초기화
            // --------------------------------------------------------------------
            public void Reset()
            {
                this.m_bUserConnnectReviewPage = false; 
                this.m_nDummy0 = 0;
                this.m_nDummy1 = 0; 
                this.m_nDummy2 = 0; 
                this.m_nDummy3 = 0; 
                this.m_nDummy4 = 0; 
                this.m_bDummy0 = false; 
                this.m_bDummy1 = false; 
                this.m_bDummy2 = false; 
                this.m_bDummy3 = false; 
                this.m_bDummy4 = false; 
            }
        }


        // --------------------------------------------------------------------
        // Member Field
        // --------------------------------------------------------------------
        private const string SaveFileName = "social.sav";
        /// <summary>
        /// Written first during SaveToFile and then renamed to SaveFileName; both names are turned
        /// into full paths by GameUtil.GetSaveFileNameWithPath.
        /// </summary>
        private const string SaveFileNameTemp = "social.tmp";

        /// <summary>
        /// Replaced by the deserialized object in LoadFromFile; the field initializer supplies
        /// default values before any load.
        /// </summary>
        private SocialManager.SaveData m_saveData = new SocialManager.SaveData();


        // --------------------------------------------------------------------
        // 싱글톤 : 클래스의 인스턴스는 단 하나만 얻을 수 있다.
        // --------------------------------------------------------------------
        private static SocialManager m_instance = null;
        /// <summary>
        /// Requires an active GameObject named exactly SocialManager that carries this component,
        /// since GameObject.Find returns null otherwise and the GetComponent call would then throw.
        /// </summary>
        public static SocialManager GetInstance()
        {
            if (m_instance == null)
            {
                // 클래스의 인스턴스
                m_instance = GameObject.Find("SocialManager").GetComponent<SocialManager>();
                // Loading happens only once, when the static is first assigned; later calls return
                // the cached instance without rereading the file.
                if (!m_instance.LoadFromFile())
                {
                    // Example: on a first launch with no social.sav, LoadFromFile returns false,
                    // defaults apply, and userConnectReviewPage reads false.
                    m_instance.Reset();
                }
            }
            return m_instance;
        }

        // --------------------------------------------------------------------
        // 유니티 : Start 메소드
        // --------------------------------------------------------------------
        void Start()
        {
            // Calling it here makes the load happen at scene start instead of on the first call
            // from another script.
            SocialManager.GetInstance();        // 인스턴스 강제 생성
        }

        // --------------------------------------------------------------------
        // 유니티 : Update 메소드
        // --------------------------------------------------------------------
        void Update()
        {
        }

        // --------------------------------------------------------------------
        // 설정값 초기화
        //  - 파일로부터 읽지 않은 경우에 수행된다.
        // --------------------------------------------------------------------
        void Reset()
        {
            // Unity also calls a MonoBehaviour method named Reset in the editor when the component
            // is added or reset, so this runs there as well as from GetInstance.
            m_saveData.Reset();
        }

        // --------------------------------------------------------------------
        // 파일로부터 읽기
        //  - 실패하는 경우는 처음 실행하거나, 저장파일이 없는 경우다.
        // --------------------------------------------------------------------
        private bool LoadFromFile()
        {
            string url = GameUtil.GetSaveFileNameWithPath(SaveFileName);

            // 파일이 존재하는 경우
            if (File.Exists(url))
            {
                // Deserialize 한다.
                BinaryFormatter bf = new BinaryFormatter();
                // Opening and deserializing are not wrapped in a handler, so an exception here
                // reaches whoever called GetInstance.
                using (FileStream file = File.Open(url, FileMode.Open))
                    m_saveData = (SocialManager.SaveData)(bf.Deserialize(file));

                return true;
            }
            return false;
        }

        // --------------------------------------------------------------------
        // 파일로 저장
        // --------------------------------------------------------------------
        private void SaveToFile()
        {
            // 먼저 임시 파일로 저장
            BinaryFormatter bf = new BinaryFormatter();
            // The complete record goes to the temporary name first, so the existing social.sav
            // stays as it was until the new data is fully written.
            using (FileStream file = File.Create(GameUtil.GetSaveFileNameWithPath(SaveFileNameTemp)))
                bf.Serialize(file, m_saveData);

            // 기존 파일을 삭제하여 남은 공간을 확보하고 
            RemoveSaveFile();

            // 임시 파일을 기존 파일 이름으로 바꾼다. 
            File.Move(GameUtil.GetSaveFileNameWithPath(SaveFileNameTemp), GameUtil.GetSaveFileNameWithPath(SaveFileName));
        }

        // --------------------------------------------------------------------
        // 보유한 파일 삭제
        // --------------------------------------------------------------------
        private void RemoveSaveFile()
        {
            // File.Delete does not throw when the file is absent, so the first save still
            // proceeds; the delete is needed because File.Move fails when the destination already
            // exists.
            File.Delete(GameUtil.GetSaveFileNameWithPath(SaveFileName));
        }

        // --------------------------------------------------------------------
        // 리뷰페이지로 이동
        //  - 접속해봤다는 사실을 저장한다.
        // --------------------------------------------------------------------
        public void OpenReviewPage()
        {
            // Only Market_Google and Market_Amazon open a page; any other marketplace value opens
            // nothing, yet the flag below is still set and saved.
            switch (AppMediator.GetInstance().marketPlace)
            {
                case MarketPlace.Market_Google:
                    Application.OpenURL("market://details?id=com.quadatro.mahjongmyth");
                    break;

                case MarketPlace.Market_Amazon:
                    Application.OpenURL("amzn://apps/android?p=com.quadatro.mahjongmyth");
                    break;
            }

            // 저장파일에 접속해봤다는 사실을 저장한다. 
            m_saveData.m_bUserConnnectReviewPage = true;
            // Saving right away keeps the flag even if the app is closed once the store opens.
            SaveToFile();
        }

        // --------------------------------------------------------------------
        // 리뷰페이지 접속에 관심이 없는 경우
        // --------------------------------------------------------------------
        public void UserIgnoreReview()
        {
            // Same flag and same save as OpenReviewPage, so userConnectReviewPage cannot tell a
            // visit apart from a refusal.
            m_saveData.m_bUserConnnectReviewPage = true;
            SaveToFile();
        }

        // --------------------------------------------------------------------
        // 사용자의 리뷰게시판 접속 여부
        // --------------------------------------------------------------------
        public bool userConnectReviewPage
        {
            get
            {
                // Reads the in-memory copy, which matches the file once a load has succeeded or a
                // save has run.
                return m_saveData.m_bUserConnnectReviewPage;
            }
        }

        // --------------------------------------------------------------------
        // 다른 게임 더 해보기 (정식 앱 마켓으로 이동)
        // --------------------------------------------------------------------
        public void OpenMoreGame()
        {
            // Unlike OpenReviewPage, nothing is stored here, and marketplace values outside the
            // two cases open no page.
            switch (AppMediator.GetInstance().marketPlace)
            {
                case MarketPlace.Market_Google:
                    Application.OpenURL("market://search?q=pub:QuadaTro");
                    break;

                case MarketPlace.Market_Amazon:
                    Application.OpenURL("amzn://apps/android?p=com.quadatro.mahjongmyth&showAll=1");
                    break;
            }
        }
	}
