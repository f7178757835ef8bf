/*
 * Provides a login check and a date-window check that run on a caller-supplied DbAccess and report
 * through its SendParam. CheckUser first runs CheckPermit, which compares the application date
 * with a fixed cutoff. Only when that passes does CheckUser look up the user row and compare
 * passwords, filling odb.UserInfo on a match. CheckClsd reads a date window for one sys_id and
 * flags whether a date falls outside it. Both build SQL with SqlQuote and log exceptions through
 * odb rather than throwing.
 */
using System;
using System.Data;
using Obdalin.Framework;
using Obdalin.DBAccess;
namespace Obdalin.APCommon
{
	public class Common
	{
		/// <summary>
		/// The class holds no state, so this shared instance and any separately constructed one
		/// behave the same.
		/// </summary>
		public static readonly Common Instance = new Common();

		public Common()
		{
		}


        /// <summary>
        /// 验证用户名,密码
        /// </summary>
        /// <param name="odb"></param>
        /// <param name="userNo"></param>
        /// <param name="userPwd"></param>
        /// <returns></returns>
        public ExchData CheckUser(DbAccess odb, string userNo, string userPwd)
        {
            try
            {
                string userName = "";
                string roleNo = "";
                string orgNo = "";
                string userPwdTemp = "";

                // On failure CheckPermit has already set IsSuccess false and Msg, so the lookup
                // and the UserInfo entry are skipped.
                if (CheckPermit(odb))
                {
                    string sql = "SELECT user_name,role_no,org_no,user_pwd FROM messys04h WHERE user_no='" + SqlQuote(userNo) + "'";

                    IDataReader ird = odb.ExecuteReaderFast(sql);
                    // Only the first row is read; no row means the user number is unknown.
                    if (ird.Read())
                    {
                        // NULL columns become empty strings, so a NULL stored password matches
                        // only an empty userPwd.
                        userName = (ird.IsDBNull(0)) ? "" : ird.GetString(0);
                        roleNo = (ird.IsDBNull(1)) ? "" : ird.GetString(1);
                        orgNo = (ird.IsDBNull(2)) ? "" : ird.GetString(2);
                        userPwdTemp = (ird.IsDBNull(3)) ? "" : ird.GetString(3);

                        // Equals is ordinal and case-sensitive here; a null userPwd throws and
                        // ends in the catch block.
                        if (!userPwd.Equals(userPwdTemp))
                        {
                            odb.SendParam.IsSuccess = false;
                            odb.SendParam["Msg"] = new FrameError("密码错误!");
                        }
                        else
                        {
                            odb.UserInfo.UserName = userName;
                            odb.UserInfo.RoleNo = roleNo;
                            odb.UserInfo.OrgNo = orgNo;
                            odb.UserInfo.IsValidUser = true;
                        }
                    }
                    else
                    {
                        odb.SendParam.IsSuccess = false;
                        odb.SendParam["Msg"] = new FrameError("用户名不存在!");
                    }
                    ird.Close();
                    ird.Dispose();

                    // UserInfo is attached whether or not the password matched; this method sets
                    // IsValidUser only on a match.
                    odb.SendParam["UserInfo"] = odb.UserInfo;
                }

            }
            catch (Exception exp)
            {
                odb.OnDBAccessErrorLog("CheckUser", exp, "err");
            }
            return odb.SendParam;
        }

        private bool CheckPermit(DbAccess odb)
        {
            //--如果有申请新的版本，请添加到这里哦，更改有效期呀

            bool result = true;

            // DateYmd must parse as a date; a parse failure throws out to CheckUser's catch.
            DateTime sys_date = DateTime.Parse(odb.APDateTime.DateYmd);
            DateTime end_date = DateTime.Parse("2015/09/01");

            // Compare is negative only when the cutoff is earlier than the current date, so the
            // cutoff day itself still passes.
            if (DateTime.Compare(end_date, sys_date) < 0)
            {
                result = false;
                odb.SendParam.IsSuccess = false;
                odb.SendParam["Msg"] = new FrameError("用户版本已过使用期限!");
            }
            return result;
        }
        /// <summary>
        /// 检查该日期是否允许做业
        /// </summary>
        /// <param name="odb"></param>
        /// <param name="sys_id"></param>
        /// <param name="sys_date"></param>
        /// <returns></returns>
        public ExchData CheckClsd(DbAccess odb, string sys_id, string sys_date)
        {
            bool flg_close = false;
            try
            {
                string sys_ym = "";
                string sys_end = "";

                IDataReader ird = odb.ExecuteReaderFast("Select sys_ym,sys_end FROM messys18h WHERE sys_id='" + SqlQuote(sys_id) + "'");
                // With no matching row both strings stay empty, DateTime.Parse then throws, and
                // the catch marks the date as closed.
                if (ird.Read())
                {
                    sys_ym = ird.GetString(0);
                    sys_end = ird.GetString(1);
                }
                ird.Close();
                ird.Dispose();

                DateTime date = DateTime.Parse(sys_date);
                DateTime MinDate = DateTime.Parse(sys_ym);
                DateTime MaxDate = DateTime.Parse(sys_end);

                // The open window excludes its start and includes its end: a date equal to sys_ym
                // is closed, one equal to sys_end is open.
                if (date <= MinDate)
                {
                    flg_close = true;
                }
                else if (date > MaxDate)
                {
                    flg_close = true;
                }
            }
            catch (Exception exp)
            {
                flg_close = true;
                odb.OnDBAccessErrorLog("CheckClsd", exp, "err");
            }
            finally
            {
                // Set in finally, so flg_close is always present and is false only when every
                // parse succeeded and the date is inside the window.
                odb.SendParam["flg_close"] = flg_close;
            }
            return odb.SendParam;
        }

        private static string SqlQuote(string value)
        {
            // Null becomes empty and each single quote is doubled, e.g. a'b becomes a''b, so the
            // value stays inside the quoted literal.
            return value == null ? "" : value.Replace("'", "''");
        }
    }
}
