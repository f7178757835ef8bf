/*
 * Exposes read and save operations for the tables messys02h, messys03h, messys03d1 and messys14h
 * by pairing each with a table helper built on the shared Odb. Every Get method asks its helper
 * for data and files the resulting table in Odb.SendParam under the table's own name. Every Save
 * method does the same inside a transaction. All eight methods close Odb in finally and return
 * Odb.SendParam, so the caller reads results and errors from that one object.
 */
using System;
using System.Data;
using Obdalin.Framework;
using Obdalin.DBAccess;

namespace Obdalin.APCommon
{
	/// <summary>
	/// 通用应用程序集的类
	/// </summary>
    internal class Appcommon : AppBase
	{
		/// <summary>
		/// 实例化方法 用于适应接口封装
		/// </summary>
		/// <param name="exData"></param>
		public Appcommon(ExchData exData) : base(exData)
		{
		}

		/// <summary>
		/// 实例化方法 用于适应交易数据
		/// </summary>
		/// <param name="odb"></param>
		public Appcommon(DbAccess odb) : base(odb)
		{
		}

		/// <summary>
		/// 取流程制程/设备编码
		/// </summary>
		/// <returns></returns>
		public ExchData GetSYS02H()
		{
			try
			{
				// The helper is built on this instance's Odb, so its read uses the same connection
				// that the finally block closes.
				messys02h tbs = new messys02h(Odb);
				ExchTable ext = tbs.GetData();
				// Keying by ext.TableName lets the caller fetch the result under the same name the
				// helper uses.
				Odb.SendParam[ext.TableName] = ext;
			}
			catch (Exception exp)
			{
				// The exception goes to the base class handler instead of propagating, so the
				// method still returns SendParam.
				OnAppBaseError(exp , "");
			}
			finally
			{
				// Runs after both success and failure, so Odb is closed before every return.
				Odb.Close();
			}
			return Odb.SendParam;
		}


		/// <summary>
		/// 增改流程制程/设备编码
		/// </summary>
		/// <returns></returns>
		public ExchData SaveSYS02H()
		{
			try
			{
				messys02h tbs = new messys02h(Odb);

				// The transaction wraps SaveData and the SendParam store, so Commit runs only if
				// both finish without throwing.
				Odb.BeginTran();
				ExchTable ext = tbs.SaveData();
				Odb.SendParam[ext.TableName] = ext;
				Odb.Commit();
			}
			catch (Exception exp)
			{
				// Rollback comes before the error report, so writes already made by SaveData are
				// undone first.
				Odb.Rollback();
				OnAppBaseError(exp , "");
			}
			finally
			{
				Odb.Close();
			}
			return Odb.SendParam;
		}


		/// <summary>
		/// 修改用户账户信息
		/// </summary>
		/// <returns></returns>
		public ExchData GetSYS03H()
		{
			try
			{
				messys03h tbs = new messys03h(Odb);
				ExchTable ext = tbs.GetData();
				Odb.SendParam[ext.TableName] = ext;
			}
			catch (Exception exp)
			{
				OnAppBaseError(exp , "");
			}
			finally
			{
				Odb.Close();
			}
			return Odb.SendParam;
		}
		/// <summary>
		/// 修改用户账户信息
		/// </summary>
		/// <returns></returns>
		public ExchData SaveSYS03H()
		{
			try
			{
				messys03h tbs = new messys03h(Odb);

				Odb.BeginTran();
				ExchTable ext = tbs.SaveData();
				Odb.SendParam[ext.TableName] = ext;
				Odb.Commit();
			}
			catch (Exception exp)
			{
				Odb.Rollback();
				OnAppBaseError(exp , "");
			}
			finally
			{
				Odb.Close();
			}
			return Odb.SendParam;
		}


		/// <summary>
		/// 增改用户与角色关系
		/// </summary>
		/// <returns></returns>
		public ExchData GetSYS03D1()
		{
			try
			{
				messys03d1 tbs = new messys03d1(Odb);
				ExchTable ext = tbs.GetData();
				Odb.SendParam[ext.TableName] = ext;
			}
			catch (Exception exp)
			{
				OnAppBaseError(exp , "");
			}
			finally
			{
				Odb.Close();
			}
			return Odb.SendParam;
		}


		/// <summary>
		/// 增改用户与角色关系
		/// </summary>
		/// <returns></returns>
		public ExchData SaveSYS03D1()
		{
			try
			{
				messys03d1 tbs = new messys03d1(Odb);

				Odb.BeginTran();
				ExchTable ext = tbs.SaveData();
				Odb.SendParam[ext.TableName] = ext;
				Odb.Commit();
			}
			catch (Exception exp)
			{
				Odb.Rollback();
				OnAppBaseError(exp , "");
			}
			finally
			{
				Odb.Close();
			}
			return Odb.SendParam;
		}


		/// <summary>
		/// 增改用户与客户（责任者）关系
		/// </summary>
		/// <returns></returns>
		public ExchData GetSYS14H()
		{
			try
			{
				messys14h tbs = new messys14h(Odb);
				ExchTable ext = tbs.GetData();
				Odb.SendParam[ext.TableName] = ext;
			}
			catch (Exception exp)
			{
				OnAppBaseError(exp , "");
			}
			finally
			{
				Odb.Close();
			}
			return Odb.SendParam;
		}

		/// <summary>
		/// 增改用户与客户（责任者）关系
		/// </summary>
		/// <returns></returns>
		public ExchData SaveSYS14H()
		{
			try
			{
				messys14h tbs = new messys14h(Odb);

				Odb.BeginTran();
				// A throw from SaveData skips Commit and lands in the rollback below, the same as
				// in the other Save methods.
				ExchTable ext = tbs.SaveData();
				Odb.SendParam[ext.TableName] = ext;
				Odb.Commit();
			}
			catch (Exception exp)
			{
				Odb.Rollback();
				OnAppBaseError(exp , "");
			}
			finally
			{
				Odb.Close();
			}
			return Odb.SendParam;
		}
	}
}
