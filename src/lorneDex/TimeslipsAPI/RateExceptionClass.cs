/*
 * Plain data holders: one rate exception with user, activity, rate source, level, value and type,
 * and a wrapper that keeps such exceptions in rateRules. Neither class has any behaviour, and
 * rateRules stays null until something sets it.
 */
using System.Collections.Generic;

namespace lorneDex.TimeslipsAPI
{
  public class RateExceptionClass
  {
      public int userID
      {
        get;
        set;
      }

      public int activityID
      {
        get;
        set;
      }

      public byte rateSource
      {
        get;
        set;
      }

      public byte rateLevel
      {
        get;
        set;
      }

      public int rateValue
      {
        get;
        set;
      }

      public byte rateType 
      {
        get;
        set;
      }
  }

  public class RateExceptionListClass 
  {
    public List<RateExceptionClass> rateRules
    {
        get;
        set;
    }
  }

}
