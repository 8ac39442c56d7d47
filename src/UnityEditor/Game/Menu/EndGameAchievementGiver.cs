/*
 * Unlocks end-of-game achievements, choosing them by the lowest difficulty found across the
 * current difficulty and every beaten-level record, then by hit state and play time.
 */
using System.Collections.Generic;
using MelteLor;
using UnityEngine;

public class EndGameAchievementGiver : MonoBehaviour {

    [SerializeField]
    private int _speedRunAchievement = 2;

	/// <summary>
	/// Level records are split on ':', and the part after it is read as the difficulty; int.Parse
	/// throws if that part isn't a number. Records without ':' are skipped. For example, current 2
	/// with "a:1" and "b:2" gives 1, which unlocks the normal and easy achievements but not the
	/// hard one. The loop stops early at 0, since no record can go lower.
	/// </summary>
	void unlockAchievements() {
		Achievement.unlockAchievement(AchievementConstants.AC_FINAL_STAGE);

        int easiestDifficulty = GameState.GetInt("CurrentDifficulty");

        List<string> levelsBeaten = new List<string>(GameState.GetStringArray("LevelsBeaten"));
        foreach (var item in levelsBeaten) {
            var data = item.Split(':');
            if(data.Length > 1) {
                var levelDifficulty = int.Parse(data[1]);
                
                if(levelDifficulty < easiestDifficulty) {
                    easiestDifficulty = levelDifficulty;
                }
            }

            if(easiestDifficulty == 0){
                break;
            }
        }

        if(easiestDifficulty == 2){
		    Achievement.unlockAchievement(AchievementConstants.AC_COMPLETE_ON_HARD);
        }

        if(easiestDifficulty > 0) {
			Achievement.unlockAchievement(AchievementConstants.AC_COMPLETE_ON_NORMAL);
		    Achievement.unlockAchievement(AchievementConstants.AC_GAME_WITHOUT_UPGRADES);
        }

        if(easiestDifficulty >= 0){
		    Achievement.unlockAchievement(AchievementConstants.AC_COMPLETE_ON_EASY);
		}

        if (!GameState.GetBool("IsHit") && easiestDifficulty > 0) {
			Achievement.unlockAchievement(AchievementConstants.AC_NO_HIT_ON_FINAL_STAGE);
		}

        // Integer division drops the remainder, so 7199 gives 1 and unlocks the speed-run
        // achievement against the default limit of 2.
        int totalHoursPlayed = Mathf.FloorToInt(GameState.GetInt("TimePlayed") / 3600);
		if (totalHoursPlayed < _speedRunAchievement) {
			Achievement.unlockAchievement(AchievementConstants.AC_SPEED_RUN);
		}
	}
}
