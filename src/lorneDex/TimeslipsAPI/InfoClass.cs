/*
 * Builds an InfoDataClass snapshot of the open database's settings for the rest of the program. It
 * records the database id, two access rights as "YES"/"NO" strings and a few fixed flags. It also
 * reads the singular and plural labels set up for users, clients, references, time and expense
 * entries, plus the labels for the phone, address and slip text fields. It then adds the
 * private-text value and this assembly's version. A phone label that mentions mail is reported
 * through the ref parameter. The method is static and keeps no state between calls.
 */
using System;
using TSAPIDatabase;
using System.Reflection;
using lorneDex.DataModel;

namespace lorneDex.TimeslipsAPI
{
  public class InfoClass
  {
    public static InfoDataClass GetInfoClass(TSAPIDatabaseManager timeslipsDatabaseManager, 
      ref int altEmailFieldId)
    {
      InfoDataClass infoClass = new InfoDataClass();

      infoClass.DBID = timeslipsDatabaseManager.databaseId;
      
      // HaveAccess is negated, so "NO" means the right was refused and "YES" means it was granted.
      if (!timeslipsDatabaseManager.HaveAccess(1004, TSAPIConst.cSecRightIDRates))
      {
        infoClass.SEC_RATE = "NO";
      }
      else
      {
        infoClass.SEC_RATE = "YES";
      }
      
      if (!timeslipsDatabaseManager.HaveAccess(TSAPIConst.cTblIDSlips, TSAPIConst.cSecRightIDRateSettings))
      {
        infoClass.SEC_RATESET = "NO";
      }
      else
      {
        infoClass.SEC_RATESET = "YES";
      }

      // Unlike the two rate flags, this flag and the next two are set to fixed values and are not
      // checked against any access right.
      infoClass.SEC_HIDESLIPS = "YES";

      infoClass.ADDEDITCLIENTS = true;

      // Each pair asks for the same term twice, false for the singular label and true for the
      // plural; the phone, address and slip text terms are only read in the singular.
      infoClass.TRM_USER = timeslipsDatabaseManager.GetTerminology(TSAPIConst.cTermUser, false);
      infoClass.TRM_USERS = timeslipsDatabaseManager.GetTerminology(TSAPIConst.cTermUser, true);
      infoClass.TRM_CLIENT = timeslipsDatabaseManager.GetTerminology(TSAPIConst.cTermClient, false);
      infoClass.TRM_CLIENTS = timeslipsDatabaseManager.GetTerminology(TSAPIConst.cTermClient, true);
      infoClass.TRM_REF = timeslipsDatabaseManager.GetTerminology(TSAPIConst.cTermReference, false);
      infoClass.TRM_REFS = timeslipsDatabaseManager.GetTerminology(TSAPIConst.cTermReference, true);
      infoClass.TRM_TIME = timeslipsDatabaseManager.GetTerminology(TSAPIConst.cTermTimeActy, false);
      infoClass.TRM_TIMES = timeslipsDatabaseManager.GetTerminology(TSAPIConst.cTermTimeActy, true);
      infoClass.TRM_EXPENSE = timeslipsDatabaseManager.GetTerminology(TSAPIConst.cTermExpense, false);
      infoClass.TRM_EXPENSES = timeslipsDatabaseManager.GetTerminology(TSAPIConst.cTermExpense, true);
      infoClass.TRM_ACT = timeslipsDatabaseManager.GetTerminology(TSAPIConst.cTermActyExp, false);
      infoClass.TRM_ACTS = timeslipsDatabaseManager.GetTerminology(TSAPIConst.cTermActyExp, true);
      infoClass.TRM_PHONE1 = timeslipsDatabaseManager.GetTerminology(TSAPIConst.cTermPhone1, false);
      infoClass.TRM_PHONE2 = timeslipsDatabaseManager.GetTerminology(TSAPIConst.cTermPhone2, false);
      infoClass.TRM_PHONE3 = timeslipsDatabaseManager.GetTerminology(TSAPIConst.cTermPhone3, false);
      infoClass.TRM_PHONE4 = timeslipsDatabaseManager.GetTerminology(TSAPIConst.cTermPhone4, false);
      infoClass.TRM_ADD5 = timeslipsDatabaseManager.GetTerminology(TSAPIConst.cTermAddress5, false);
      infoClass.TRM_SLPCUST = timeslipsDatabaseManager.GetTerminology(TSAPIConst.cTermSlipText, false);

      // Phone terms are tried in order 1 to 4 and the first label containing "MAIL" in any case
      // wins; its field id is passed back in altEmailFieldId, which keeps its value otherwise.
      if (infoClass.TRM_PHONE1.ToUpper().Contains("MAIL"))
      {
        altEmailFieldId = TSAPIConst.cFldCltInfPhone1;
      }
      else if (infoClass.TRM_PHONE2.ToUpper().Contains("MAIL"))
      {
        altEmailFieldId = TSAPIConst.cFldCltInfPhone2;
      }
      else if (infoClass.TRM_PHONE3.ToUpper().Contains("MAIL"))
      {
        altEmailFieldId = TSAPIConst.cFldCltInfPhone3;
      }
      else if (infoClass.TRM_PHONE4.ToUpper().Contains("MAIL"))
      {
        altEmailFieldId = TSAPIConst.cFldCltInfPhone4;
      }

      infoClass.PTI = timeslipsDatabaseManager.privateText.ToString();

      infoClass.useTimer = true;

      Version version = Assembly.GetExecutingAssembly().GetName().Version;
      infoClass.appVer = version.Major.ToString() + "." + version.Minor.ToString() + "." + version.Build.ToString();

      return infoClass;
    }
  }
}
