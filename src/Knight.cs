using UnityEngine;

// An allied knight of a KnightGroup; alive while HP > 0, it answers one viking's challenge at a time
public class Knight : MonoBehaviour
{
  public int HP = 1;

  private Enemy.Enemy engagedViking;

  void OnVikingChallenge(Enemy.Enemy viking) {
    // A new viking is taken only when none is engaged or the engaged one has HP 0 or below.
    if (HP > 0 && (engagedViking == null || engagedViking.HP <= 0)) {
      engagedViking = viking;
      viking.SendMessage("engage", this);
    }
  }
}
