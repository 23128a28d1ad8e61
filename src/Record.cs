using UnityEngine;

namespace Wak.UserRecord
{
    /// <summary>
    /// 한 판의 결과
    /// </summary>
    [System.Serializable]
    public class ScoreBase
    {
        public string rootFileName;
        public int score;
        /// <summary>
        /// 정확도 (%)
        /// </summary>
        public float rate;
        public int maxCombo;
        /// <summary>
        /// 판정별 개수, JUDGE 순서 (Perfect ~ Miss)
        /// </summary>
        public int[] judgeCounts = new int[5];
        public bool hasEquipMode;

        public void Setup(ScoreBase other)
        {
            rootFileName = other.rootFileName;
            score = other.score;
            rate = other.rate;
            maxCombo = other.maxCombo;
            judgeCounts = (int[])other.judgeCounts.Clone();
            hasEquipMode = other.hasEquipMode;
        }
    }

    /// <summary>
    /// 판정을 모아 콤보, 점수, 판정 개수를 계산함
    /// </summary>
    public class Record
    {
        public const int MAX_SCORE = 1000000;
        /// <summary>
        /// 판정별 점수 비율 (Perfect, Good, Bad, Poor, Miss)
        /// </summary>
        private static readonly double[] judgePoints = { 1, 0.7, 0.4, 0.1, 0 };

        public string rootFileName;
        public readonly int noteCount;
        public int Combo { get; private set; } = 0;
        /// <summary>
        /// 지금까지의 점수와 정확도
        /// </summary>
        public ScoreBase noteScore { get; } = new ScoreBase();

        private readonly JUDGE cutJudge;
        private readonly int comboLength;
        private double point = 0;

        public Record(JUDGE cutJudge, int noteCount, int comboLength, bool hasEquipMode)
        {
            this.cutJudge = cutJudge;
            this.noteCount = noteCount;
            this.comboLength = comboLength;
            noteScore.hasEquipMode = hasEquipMode;
        }

        /// <summary>
        /// judge는 콤보와 점수에, recordJudge는 판정 개수에 (None or -1 counts nothing)
        /// </summary>
        public void AddJudge(JUDGE judge, JUDGE recordJudge)
        {
            if (judge < cutJudge)
            {
                Combo++;
                point += judgePoints[(int)judge];
            }
            else Combo = 0;

            noteScore.maxCombo = Mathf.Max(noteScore.maxCombo, Combo);
            noteScore.score = (int)(MAX_SCORE * point / comboLength);
            noteScore.rate = (float)(100 * point / comboLength);
            if (recordJudge >= JUDGE.Perfect && recordJudge <= JUDGE.Miss)
                noteScore.judgeCounts[(int)recordJudge]++;
        }

        public ScoreBase GetScoreBase()
        {
            ScoreBase scoreBase = new ScoreBase();
            scoreBase.Setup(noteScore);
            scoreBase.rootFileName = rootFileName;
            return scoreBase;
        }
    }
}
