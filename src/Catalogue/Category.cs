/*
 * Serializable catalogue categories, numbered explicitly from zero.
 */
using System;

namespace Catalogue
{
  [Serializable]
  public enum Category
  {
    Utilities   = 0,
    Characters  = 1,
    Skins       = 2,
    Collectors  = 3,
    GetCoins    = 4,
    /// <summary>
    /// Max takes the value 5, the count of the categories above it.
    /// </summary>
    Max
  }
}
