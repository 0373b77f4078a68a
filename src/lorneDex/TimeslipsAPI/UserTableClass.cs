/*
 * Reads and writes user records of the name table through the NameTableBaseClass cursor, turning
 * the current record into a UserDataClass. The view is built first with AddAllFieldsToView so that
 * name, user info and rate level fields are loaded. The cursor is then placed by record id, or by
 * opening the user name-type range and walking it with BeforeFirst and Next, and CommonGetUser
 * reads whatever record it rests on. GetChangedUsers compares each record's edit count with the
 * sync records held by DataSyncManager to sort users into new and updated lists. Create and update
 * save the base record first and write rates afterwards.
 */
using System;
using System.Collections.Generic;
using lorneDex.DataModel;
using lorneDex.DataSync;

namespace lorneDex.TimeslipsAPI
{
    public class UserTableClass : NameTableBaseClass
    {
        /// <summary>
        /// Binds the cursor to the user name table id.
        /// </summary>
        public UserTableClass(nint database) : base(database, TSAPIConst.cTblIDUserName)
        {
           
        }

        /// <summary>
        /// Adds the full name, the initials and email from the joined user info table, and the user
        /// rate levels on top of the fields the base class adds.
        /// </summary>
        public override void AddAllFieldsToView()
        {
            base.AddAllFieldsToView();
            this.AddFieldToView(this.tableId, TSAPIConst.cFldFullName);
            this.AddFieldToView(TSAPIConst.cTblIDUserInfo, TSAPIConst.cFldUserInitials);
            this.AddFieldToView(TSAPIConst.cTblIDUserInfo, TSAPIConst.cFldUserEmail);
            this.AddRates(TSAPIConst.cTblIDRateLevelU);
        }

        /// <summary>
        /// An empty or null second nickname falls back to the record id as text; for example, RECID
        /// 57 gives NN2 "57". Rates come from the user rate level table through FillRates.
        /// </summary>
        public UserDataClass CommonGetUser()
        {
            UserDataClass userClass = new UserDataClass();
            userClass.RECID = Convert.ToInt32(this.GetFieldAsString(TSAPIConst.cFldAllIDRecord, 1));
            userClass.EDITCOUNT = Convert.ToInt32(this.GetFieldAsString(TSAPIConst.cFldAllEditCount, 1));

            userClass.NN1 = this.GetFieldAsString(TSAPIConst.cFldNickName1, 16);
            userClass.NN2 = this.GetFieldAsString(TSAPIConst.cFldNickName2, 16);
            if (userClass.NN2 == null || userClass.NN2.Length == 0)
            {
                userClass.NN2 = userClass.RECID.ToString();
            }
            userClass.NAME = this.GetFieldAsString(TSAPIConst.cFldFullName, 16);

            userClass.INITIALS = this.GetFieldAsString(TSAPIConst.cTblIDUserInfo, TSAPIConst.cFldUserInitials, 16);
            userClass.EMAIL = this.GetFieldAsString(TSAPIConst.cTblIDUserInfo, TSAPIConst.cFldUserEmail, 16);

            this.FillRates(userClass, TSAPIConst.cTblIDRateLevelU);
            return userClass;
        }

        /// <summary>
        /// Reads the record the cursor is on, so the cursor must already be positioned and the view
        /// built.
        /// </summary>
        public UserDataClass GetUser()
        {
            return this.CommonGetUser();
        }

        /// <summary>
        /// The id is narrowed to int, so a value above int.MaxValue throws an overflow exception.
        /// Returns null when there is no record with this id.
        /// </summary>
        public UserDataClass GetUserById(long recordId)
        {
            // This does not build the view, so it depends on an earlier AddAllFieldsToView on this
            // instance.
            if (!this.GotoRecordID(Convert.ToInt32(recordId), TSAPIConst.cTBLdLoad))
            {
                return null;
            }
            return this.CommonGetUser();
        }

        /// <summary>
        /// The loop runs only while Next returns a positive value, so both cStatusEOF and
        /// cStatusError end it.
        /// </summary>
        public List<UserDataClass> GetUsers()
        {
            this.AddAllFieldsToView();
            List<UserDataClass> users = new List<UserDataClass>();

            SetNameTypeIndexAndOpenRange(TSAPIConst.cNameTypeUser);
            this.numRecords = this.GetNumRecords();
            this.BeforeFirst();
            while (this.Next(TSAPIConst.cTBLdLoad) > 0)
            {
                UserDataClass userClass = this.CommonGetUser();
                users.Add(userClass);
            }


            return users;
        }

        /// <summary>
        /// Returns new users, changed users, the ids of every user seen, and whether the walk ended
        /// at EOF rather than on an error. For example, record 12 with edit count 4 against a sync
        /// count of 3 goes to updated, record 13 with no sync record goes to new, and record 14
        /// with a matching count appears only among the ids. On an error, the lists gathered so far
        /// are returned with false.
        /// </summary>
        public Tuple<List<UserDataClass>, List<UserDataClass>, List<int>, bool> GetChangedUsers()
        {
            List<UserDataClass> newUsers = new List<UserDataClass>();
            List<UserDataClass> updatedUsers = new List<UserDataClass>();
            List<Int32> existingUsers = new List<Int32>();

            this.AddAllFieldsToView();

            SetNameTypeIndexAndOpenRange(TSAPIConst.cNameTypeUser);
            this.numRecords = this.GetNumRecords();
            this.BeforeFirst();

            int next_result = this.Next(TSAPIConst.cTBLdLoad);
            // -100 and 0 are the values of cStatusError and cStatusEOF.
            if (next_result == -100)
            {
                return Tuple.Create(newUsers, updatedUsers, existingUsers, false);
            }
            else
            {

                while (next_result != 0)
                {
                    int recid = Convert.ToInt32(this.GetFieldAsString(TSAPIConst.cFldAllIDRecord, TSAPIConst.cTBLdLoad));
                    int edit_count = Convert.ToInt32(this.GetFieldAsString(TSAPIConst.cFldAllEditCount, TSAPIConst.cTBLdLoad));

                    existingUsers.Add(recid);

                    SyncUserClass syncUserClass = DataSyncManager.Instance.FindUserSyncRecordByRecId(recid);
                    if (syncUserClass != null)
                    {

                        if (!(syncUserClass.EDITCOUNT == edit_count))
                        {

                            UserDataClass userClass = this.GetUser();
                            userClass.newRecord = false;
                            userClass.onlineId = syncUserClass.ONLINEID;
                            // An empty add-record id from the sync record is stored as null, the
                            // same as a missing one.
                            if (syncUserClass.ADDRECORDID != null && syncUserClass.ADDRECORDID.Length > 0)
                            {
                                userClass.addRecordId = syncUserClass.ADDRECORDID;
                            }
                            else
                            {
                                userClass.addRecordId = null;
                            }
                            userClass.REQAPPROVAL = syncUserClass.REQAPPROVAL;

                            updatedUsers.Add(userClass);
                        }
                    }
                    else
                    {
                        UserDataClass userClass = this.GetUser();
                        userClass.newRecord = true;
                        userClass.addRecordId = null;
                        newUsers.Add(userClass);
                    }

                    next_result = this.Next(TSAPIConst.cTBLdLoad);
                    if (next_result == -100)
                    {
                        return Tuple.Create(newUsers, updatedUsers, existingUsers, false);
                    }
                }

                return Tuple.Create(newUsers, updatedUsers, existingUsers, true);
            }
        }

        private void CommonSetupUser(UserDataClass user)
        {
        }

        private void CommonSetupUserJoinedTables(UserDataClass user)
        {
            this.SetRates(user);
        }

        /// <summary>
        /// The base record is saved before rates are written, so rates are set on a record that
        /// already exists. The returned user is re-read from the table, and the online fields are
        /// copied from the input because the table does not hold them. Returns null when NewRecord
        /// fails.
        /// </summary>
        public UserDataClass CreateUser(UserDataClass user)
        {
            if (this.NewRecord())
            {
                this.ApplyNameDefault(user.NN1);
                CommonSetupUser(user);
                this.SaveRecord();
                CommonSetupUserJoinedTables(user);
                UserDataClass savedUserData = this.GetUser();
                savedUserData.onlineId = user.onlineId;
                savedUserData.onlineIdRequested = user.onlineIdRequested;
                savedUserData.addRecordId = user.addRecordId;
                return savedUserData;
            }

            return null;
        }

        /// <summary>
        /// Users whose creation fails are left out, so the result can be shorter than the input and
        /// no longer aligned with it by position.
        /// </summary>
        public List<UserDataClass> CreateUsers(List<UserDataClass> users)
        {
            List<UserDataClass> savedUsers = new List<UserDataClass>();
            foreach (var user in users)
            {
                var savedUser = this.CreateUser(user);
                if (savedUser != null)
                {
                    savedUsers.Add(savedUser);
                };
            }
            return savedUsers;
        }

        /// <summary>
        /// The record is loaded with a lock, saved and unlocked before rates are written. Returns
        /// null when GotoRecordID fails, for example when no record has this id.
        /// </summary>
        public UserDataClass UpdateUser(UserDataClass user)
        {
            if (this.GotoRecordID(Convert.ToInt32(user.RECID), TSAPIConst.cTBLdLockLoad))
            {
                CommonSetupUser(user);
                this.SaveRecord();
                this.UnlockRecord();
                CommonSetupUserJoinedTables(user);

                UserDataClass savedUserData = this.GetUser();
                savedUserData.onlineId = user.onlineId;
                savedUserData.onlineIdRequested = user.onlineIdRequested;
                savedUserData.addRecordId = user.addRecordId;
                return savedUserData;
            }

            return null;
        }

        /// <summary>
        /// As with CreateUsers, users that fail to update are dropped from the result.
        /// </summary>
        public List<UserDataClass> UpdateUsers(List<UserDataClass> users)
        {
            List<UserDataClass> savedUsers = new List<UserDataClass>();
            foreach (var user in users)
            {
                var savedUser = this.UpdateUser(user);
                if (savedUser != null)
                {
                    savedUsers.Add(savedUser);
                }
            }
            return savedUsers;
        }

    }
}
