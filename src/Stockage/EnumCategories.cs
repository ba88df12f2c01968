/*
 * Declares three serializable enums, for access kinds, level kinds and achievement states, each
 * numbered explicitly from zero upward.
 */
using System;

namespace Stockage
{
  [Serializable]
  public enum AccessType
  {
    free        = 0,
    progress    = 1,
    purchase    = 2,
    gift        = 3,
 
  }

  [Serializable]
  public enum LevelType
  {
    artifact        = 0,
    race            = 1,
  }

  [Serializable]
  public enum AchievementState
  {
    todo                    = 0,
    done                    = 1,
    done_and_synchronized   = 2,
  }


}
