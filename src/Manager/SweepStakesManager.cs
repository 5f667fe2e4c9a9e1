/*
 * Each public method runs one SQL Server stored procedure: it builds SqlParameters from its
 * arguments and sends the command through a new SqlHelper. Draw entities are saved and listed
 * through the inherited Save and Get. Before those calls the class sets the inherited
 * ExcludedFieldsForSave and AppendGetSetAfterProcName. Market links, prize links, tickets,
 * winners, postponements and the per-market auto draws go straight to named procedures and come
 * back as DataTables or bools. Most methods log any exception and return an empty DataTable or
 * false, so a failure looks like an empty result to the caller. GetSweepstakes and BuyTicket
 * rethrow instead, and they report procedure-level refusals through an ErrorMessage column in the
 * result.
 */
using System;
using System.Collections.Generic;
using PMSBL.Entity;
using PMSDAL;
using System.Data.SqlClient;
using System.Data;
namespace PMSBL.Manager
{
    /// <summary>
    /// Typed over SweepStakes, so the inherited Save and Get read and write that entity. The class
    /// declares no fields of its own; the only state carried between calls is the two inherited
    /// settings it assigns.
    /// </summary>
    public class SweepStakesManager : BaseParentChildEntity<SweepStakes>
    {
        /// <summary>
        /// Saves a draw through the inherited Save, leaving out the listed properties, and returns
        /// the DrawID read back from the saved entity. For example, a saved entity with DrawID 42
        /// returns 42, while a null result or a DrawID of 0 both return 0. Callers therefore test
        /// for 0 to detect a failed save.
        /// </summary>
        public int SaveDraw(SweepStakes Draw)
        {
            // Assigned on every call, so this list replaces whatever an earlier call left in the
            // inherited field. DrawID, ParentDrawId and the other named properties are not passed
            // to the save.
            ExcludedFieldsForSave = new string[] { "DrawID", "ParentDrawId", "DrawType", "IsActive", "DrawFrequency", "DrawStatusName", "MarketId", "MarketName" };
            // Set here and never reset in this class, so it stays on for later inherited Save or
            // Get calls on the same instance. SweepStakesDrawAllGet and SweepStakesDrawGet set it
            // again themselves.
            AppendGetSetAfterProcName = true;
            var Re = Save(Draw, ExcludedFieldsForSave);
            // Re is checked for null before DrawID is read, so a save that returns nothing yields
            // 0 instead of a NullReferenceException.
            if (Re == null || Re.DrawID == 0)
                return 0;
            return Convert.ToInt32(Re.DrawID);
        }

        /// <summary>
        /// Runs DrawMarketGroupSave to link a draw with a market and returns whatever rows that
        /// procedure selects. MarketId and NewDrawId default to 0 and are sent as 0, not as NULL,
        /// so the procedure decides what 0 means.
        /// </summary>
        public DataTable SaveDrawGroup(int DrawId, Int32 MarketId = 0, Int32 NewDrawId = 0)
        {
            // This empty table is what the caller gets if building or running the command throws,
            // because the assignment inside the try is then skipped.
            DataTable Re = new DataTable();
            try
            {
                var param = new[]
                {
                        new SqlParameter("@MarketID",MarketId),
                        new SqlParameter("@DrawID", DrawId),
                        new SqlParameter("@NewDrawId", NewDrawId),
                    };
                var cmd = new SqlCommand("DrawMarketGroupSave")
                {
                    CommandType = CommandType.StoredProcedure
                };
                cmd.Parameters.AddRange(param);
                Re = new SqlHelper().GetDataTable(cmd);
            }
            catch (Exception ex)
            {
                // Logs against the declaring type of the running method, which is
                // SweepStakesManager. The exception is not rethrown, so the caller cannot tell a
                // failure from a procedure that returned no rows.
                ex.Log(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
            }
            return Re;
        }

        /// <summary>
        /// Runs DrawPrizeGroupSave for a draw with optional new-draw, prize and prize-type IDs;
        /// each omitted ID is sent as 0. Like SaveDrawGroup, it returns an empty table on failure.
        /// </summary>
        public DataTable SaveDrawPrizeGroup(int DrawID, Int32 NewDrawID = 0, Int32 PrizeID = 0, Int32 PrizeTypeID = 0)
        {
            DataTable Re = new DataTable();
            try
            {
                var param = new[]
                {
							new SqlParameter("@DrawID",DrawID),
                            new SqlParameter("@NewDrawID",NewDrawID),
							new SqlParameter("@PrizeID",  PrizeID),
							new SqlParameter("@PrizeTypeID", PrizeTypeID),
						};
                var cmd = new SqlCommand("DrawPrizeGroupSave")
                {
                    CommandType = CommandType.StoredProcedure
                };
                cmd.Parameters.AddRange(param);
                Re = new SqlHelper().GetDataTable(cmd);
            }
            catch (Exception ex)
            {
                ex.Log(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
            }
            return Re;
        }

        /// <summary>
        /// Runs SweepStakesmarketsSave for one market with an enabled flag and a points value.
        /// IsEnabled is an int, so the procedure receives an integer rather than a bit value.
        /// </summary>
        public DataTable SaveSweepStakesMarket(int MarketId, int IsEnabled, int Points)
        {
            DataTable Re = new DataTable();
            try
            {
                var param = new[]
                {
                        new SqlParameter("@MarketId",MarketId),
                        new SqlParameter("@IsEnabled", IsEnabled),
                        new SqlParameter("@Points",  Points),
                    };
                var cmd = new SqlCommand("SweepStakesmarketsSave")
                {
                    CommandType = CommandType.StoredProcedure
                };
                cmd.Parameters.AddRange(param);
                Re = new SqlHelper().GetDataTable(cmd);
            }
            catch (Exception ex)
            {
                ex.Log(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
            }
            return Re;
        }

        /// <summary>
        /// Runs SweepStakesTicketsSave, which stores one ticket string against a draw-market group,
        /// a panellist incentive and a ticket status.
        /// </summary>
        public DataTable SaveSweepStakesTicket(string Ticket, int DrawMarketGroupID, int PanellistIncentiveID, int TicketStatusID)
        {
            DataTable Re = new DataTable();
            try
            {
                var param = new[]
                {
                        new SqlParameter("@Ticket",Ticket),
                        new SqlParameter("@DrawMarketGroupID", DrawMarketGroupID),
                        new SqlParameter("@PanellistIncentiveID",  PanellistIncentiveID),
                        new SqlParameter("@TicketStatusID",  TicketStatusID),

                    };
                var cmd = new SqlCommand("SweepStakesTicketsSave")
                {
                    CommandType = CommandType.StoredProcedure
                };
                cmd.Parameters.AddRange(param);
                Re = new SqlHelper().GetDataTable(cmd);
            }
            catch (Exception ex)
            {
                ex.Log(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
            }
            return Re;
        }
        /// <summary>
        /// Lists draws through the inherited parameterless Get. It sets the same inherited flag
        /// that SaveDraw uses, so the result does not depend on which method ran first on this
        /// instance.
        /// </summary>
        public List<SweepStakes> SweepStakesDrawAllGet()
        {
            AppendGetSetAfterProcName = true;
            return Get();
        }

        /// <summary>
        /// Filtered variant: the name/value pairs are passed as given to the inherited Get
        /// overload, after setting the same flag.
        /// </summary>
        public List<SweepStakes> SweepStakesDrawGet(List<KeyValuePair<string, object>> list)
        {
            AppendGetSetAfterProcName = true;
            return Get(list);
        }

        /// <summary>
        /// Runs PrizeGet with no parameters and returns its rows, or the empty table if the call
        /// throws.
        /// </summary>
        public DataTable PrizeGet()
        {
            DataTable Re = new DataTable();
            try
            {
                var cmd = new SqlCommand("PrizeGet")
                {
                    CommandType = CommandType.StoredProcedure
                };
                Re = new SqlHelper().GetDataTable(cmd);
            }
            catch (Exception ex)
            {
                ex.Log(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
            }
            return Re;
        }

        public DataTable SweepStakesMarketGet(int step = 0)
        {
            DataTable Re = new DataTable();
            try
            {
                var param = new[]
                {
                        new SqlParameter("@step",step),
                    };
                var cmd = new SqlCommand("SweepstakesMarketStatus")
                {
                    CommandType = CommandType.StoredProcedure
                };
                cmd.Parameters.AddRange(param);
                Re = new SqlHelper().GetDataTable(cmd);
            }
            catch (Exception ex)
            {
                ex.Log(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
            }
            return Re;
        }

        public DataTable SweepStakesedit(int DrawId)
        {
            DataTable Re = new DataTable();
            try
            {
                var param = new[]
                {
                        new SqlParameter("@DrawId",DrawId),
                    };
                var cmd = new SqlCommand("SweepStakesGet")
                {
                    CommandType = CommandType.StoredProcedure
                };
                cmd.Parameters.AddRange(param);
                Re = new SqlHelper().GetDataTable(cmd);
            }
            catch (Exception ex)
            {
                ex.Log(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
            }
            return Re;
        }

        /// <summary>
        /// Sends Step to GetSweepStakesMarkets. This method has no default, unlike
        /// SweepStakesMarketGet.
        /// </summary>
        public DataTable GetSweepStakesMarket(int Step)
        {
            DataTable Re = new DataTable();
            try
            {
                var param = new[]
                {
                        new SqlParameter("@Step",Step),
                    };
                var cmd = new SqlCommand("GetSweepStakesMarkets")
                {
                    CommandType = CommandType.StoredProcedure
                };
                cmd.Parameters.AddRange(param);
                Re = new SqlHelper().GetDataTable(cmd);
            }
            catch (Exception ex)
            {
                ex.Log(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
            }
            return Re;
        }

        public DataTable SweepStakesMarketValueGet(int MarketId)
        {
            DataTable Re = new DataTable();
            try
            {
                var param = new[]
                {
                        new SqlParameter("@MarketId",MarketId),
                    };
                var cmd = new SqlCommand("SweepStakesMarketsGet")
                {
                    CommandType = CommandType.StoredProcedure
                };
                cmd.Parameters.AddRange(param);
                Re = new SqlHelper().GetDataTable(cmd);
            }
            catch (Exception ex)
            {
                ex.Log(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
            }
            return Re;
        }

        public DataTable AvailableDrawsGet(int MarketId)
        {
            DataTable Re = new DataTable();
            try
            {
                var param = new[]
                {
                        new SqlParameter("@MarketId",MarketId),
                    };
                var cmd = new SqlCommand("AvailableDrawsGet")
                {
                    CommandType = CommandType.StoredProcedure
                };
                cmd.Parameters.AddRange(param);
                Re = new SqlHelper().GetDataTable(cmd);
            }
            catch (Exception ex)
            {
                ex.Log(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
            }
            return Re;
        }

        /// <summary>
        /// Runs SweepStakesTicketsGet filtered by draw, panelist and a tickets string. The string
        /// is sent as-is, so any list format inside it is interpreted by the procedure.
        /// </summary>
        public DataTable SweepStakesTicketsGet(int DrawId, int Panelistid, string tickets)
        {
            DataTable Re = new DataTable();
            try
            {
                var param = new[]
                {
                        new SqlParameter("@DrawId",DrawId),
                        new SqlParameter("@Panelistid",Panelistid),
                        new SqlParameter("@Tickets",tickets),
                    };
                var cmd = new SqlCommand("SweepStakesTicketsGet")
                {
                    CommandType = CommandType.StoredProcedure
                };
                cmd.Parameters.AddRange(param);
                Re = new SqlHelper().GetDataTable(cmd);
            }
            catch (Exception ex)
            {
                ex.Log(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
            }
            return Re;
        }

        /// <summary>
        /// Runs SweepStakesWinners for the draw and returns whatever it selects. This method keeps
        /// no record of draws already run, so every call reaches the procedure again.
        /// </summary>
        public DataTable ExecuteDraw(int DrawId)
        {
            DataTable Re = new DataTable();
            try
            {
                var param = new[]
                {
                        new SqlParameter("@DrawId",DrawId),
                    };
                var cmd = new SqlCommand("SweepStakesWinners")
                {
                    CommandType = CommandType.StoredProcedure
                };
                cmd.Parameters.AddRange(param);
                Re = new SqlHelper().GetDataTable(cmd);
            }
            catch (Exception ex)
            {
                ex.Log(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
            }
            return Re;
        }
        public DataTable DrawMarketGroupGet(int MarketId, int DrawId)
        {
            DataTable Re = new DataTable();
            try
            {
                var param = new[]
                {
                      new SqlParameter("@MarketId",MarketId),
                      new SqlParameter("@DrawId",DrawId)
                    };
                var cmd = new SqlCommand("AvailableDrawsGet")
                {
                    CommandType = CommandType.StoredProcedure
                };
                cmd.Parameters.AddRange(param);
                Re = new SqlHelper().GetDataTable(cmd);
            }
            catch (Exception ex)
            {
                ex.Log(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
            }
            return Re;
        }

        public DataTable CurrentDrawGet(int DrawId)
        {
            DataTable Re = new DataTable();
            try
            {
                var param = new[]
                {
                      new SqlParameter("@DrawId",DrawId),
                    };
                var cmd = new SqlCommand("CurrentDrawGet")
                {
                    CommandType = CommandType.StoredProcedure
                };
                cmd.Parameters.AddRange(param);
                Re = new SqlHelper().GetDataTable(cmd);
            }
            catch (Exception ex)
            {
                ex.Log(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
            }
            return Re;
        }

        public DataTable PastDrawGet(int ParentdrawId)
        {
            DataTable Re = new DataTable();
            try
            {
                var param = new[]
                {
                            new SqlParameter("@ParentDrawId",ParentdrawId),
                    };
                var cmd = new SqlCommand("PastDrawGet")
                {
                    CommandType = CommandType.StoredProcedure
                };
                cmd.Parameters.AddRange(param);
                Re = new SqlHelper().GetDataTable(cmd);
            }
            catch (Exception ex)
            {
                ex.Log(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
            }
            return Re;
        }

        /// <summary>
        /// Runs TicketsSoldGet for one draw and returns its rows.
        /// </summary>
        public DataTable TicketsSoldGet(int DrawId)
        {
            DataTable Re = new DataTable();
            try
            {
                var param = new[]
                {
                      new SqlParameter("@DrawId",DrawId),
                    };
                var cmd = new SqlCommand("TicketsSoldGet")
                {
                    CommandType = CommandType.StoredProcedure
                };
                cmd.Parameters.AddRange(param);
                Re = new SqlHelper().GetDataTable(cmd);
            }
            catch (Exception ex)
            {
                ex.Log(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
            }
            return Re;
        }

        /// <summary>
        /// Deletes through the SqlHelper overload that takes a procedure name and string key/value
        /// pairs, sending only the draw's ID under the key ID. The returned table is discarded, so
        /// true means only that the call did not throw. A null sweepStakes throws inside the try,
        /// is logged, and yields false.
        /// </summary>
        public bool SweepStakesDelete(SweepStakes sweepStakes)
        {
            bool status = false;
            List<KeyValuePair<string, string>> param = new List<KeyValuePair<string, string>>();
            try
            {
                // DrawID is converted to text because this overload carries string values; for
                // example, DrawID 7 is sent as "7".
                param.Add(new KeyValuePair<string, string>("ID", sweepStakes.DrawID.ToString()));
                SqlHelper sqlHelper = new SqlHelper();
                sqlHelper.GetDataTable("dbo.DrawDelete", param);
                status = true;

            }
            catch (Exception ex)
            {
                ex.Log(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
            }
            return status;
        }

        /// <summary>
        /// Runs dbo.PostponeDraw with a new date and frequency for the draw. It returns the bool
        /// from ExecuteQuery, or false if anything throws before or during that call.
        /// </summary>
        public bool PostponeDraw(int DrawId, DateTime DrawDate, int DrawFrequency)
        {
            bool status = false;
            List<KeyValuePair<string, string>> param = new List<KeyValuePair<string, string>>();
            try
            {
                var arrParams = new[]
                {
                              new SqlParameter("@DrawId", DrawId),
                              new SqlParameter("@DrawDate", DrawDate),
                              new SqlParameter("@DrawFrequency", DrawFrequency),
                    };

                var cmd = new SqlCommand("dbo.PostponeDraw")
                {
                    CommandType = CommandType.StoredProcedure
                };
                cmd.Parameters.AddRange(arrParams);
                SqlHelper sql = new SqlHelper();
                status = sql.ExecuteQuery(cmd);
            }
            catch (Exception ex)
            {
                ex.Log(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
            }
            return status;
        }

        /// <summary>
        /// Runs dbo.SweepStakesMarketsupdate with only the market ID, so any change it makes is
        /// decided entirely by the procedure. It returns ExecuteQuery's bool, or false on
        /// exception.
        /// </summary>
        public bool SweepStakesMarketsUpdate(int MarketId)
        {
            bool status = false;
            List<KeyValuePair<string, string>> param = new List<KeyValuePair<string, string>>();
            try
            {
                var arrParams = new[]
                {
                         new SqlParameter("@MarketId",MarketId)
                    };

                var cmd = new SqlCommand("dbo.SweepStakesMarketsupdate")
                {
                    CommandType = CommandType.StoredProcedure
                };
                cmd.Parameters.AddRange(arrParams);
                SqlHelper sql = new SqlHelper();
                status = sql.ExecuteQuery(cmd);
            }
            catch (Exception ex)
            {
                ex.Log(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
            }
            return status;
        }

        /// <summary>
        /// Runs SweepstakesMarketpoints for a draw ID and returns its rows, or the initial empty
        /// table on failure.
        /// </summary>
        public DataTable SweepstakesMarketpoints(int DrawId)
        {
            string Re = string.Empty;
            DataTable dtData = new DataTable();
            try
            {
                var param = new[]
                {
                        new SqlParameter("@DrawId",DrawId)
                    };
                var cmd = new SqlCommand("SweepstakesMarketpoints")
                {
                    CommandType = CommandType.StoredProcedure
                };
                cmd.Parameters.AddRange(param);
                dtData = new SqlHelper().GetDataTable(cmd);
            }
            catch (Exception ex)
            {
                ex.Log(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
            }
            return dtData;
        }

        /// <summary>
        /// Sends the draw's name, threshold, prize count and image to dbo.SweepStakesupdate. It
        /// returns ExecuteQuery's result, or false if the call throws.
        /// </summary>
        public bool SweepStakesDrawUpdate(int DrawId, string DrawName, int Threshold, int Prizes, string DrawImage)
        {
            bool status = false;
            List<KeyValuePair<string, string>> param = new List<KeyValuePair<string, string>>();
            try
            {
                var param1 = new[]
                {
                        new SqlParameter("@DrawId",DrawId),
                        new SqlParameter("@DrawName",DrawName),
                        new SqlParameter("@Threshold",Threshold),
                        new SqlParameter("@Prizes",Prizes),
                        new SqlParameter("@DrawImage",DrawImage),
                    };
                var cmd = new SqlCommand("dbo.SweepStakesupdate")
                {
                    CommandType = CommandType.StoredProcedure
                };
                cmd.Parameters.AddRange(param1);
                SqlHelper sql = new SqlHelper();
                status = sql.ExecuteQuery(cmd);
            }
            catch (Exception ex)
            {
                ex.Log(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
            }
            return status;
        }

        /// <summary>
        /// Runs DrawFrequencyGet with no parameters and returns its rows.
        /// </summary>
        public DataTable DrawFrequencyGet()
        {
            DataTable Re = new DataTable();
            try
            {
                var cmd = new SqlCommand("DrawFrequencyGet")
                {
                    CommandType = CommandType.StoredProcedure
                };
                Re = new SqlHelper().GetDataTable(cmd);
            }
            catch (Exception ex)
            {
                ex.Log(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
            }
            return Re;
        }

        public DataTable Sweepstakescheck(int Marketid, int frequency)
        {
            DataTable Re = new DataTable();
            try
            {
                var param = new[]
                {
                        new SqlParameter("@MarketId",Marketid),
                        new SqlParameter("@Frequency",frequency)
                    };
                var cmd = new SqlCommand("Sweepstakescheck")
                {
                    CommandType = CommandType.StoredProcedure
                };
                cmd.Parameters.AddRange(param);
                Re = new SqlHelper().GetDataTable(cmd);
            }
            catch (Exception ex)
            {
                ex.Log(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
            }
            return Re;
        }

        public DataTable PrizeDraw(int DrawId)
        {
            DataTable Re = new DataTable();
            try
            {
                var param = new[]
                {
                        new SqlParameter("@DrawId",DrawId),
                    };
                var cmd = new SqlCommand("PrizeDraw")
                {
                    CommandType = CommandType.StoredProcedure
                };
                cmd.Parameters.AddRange(param);
                Re = new SqlHelper().GetDataTable(cmd);
            }
            catch (Exception ex)
            {
                ex.Log(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
            }
            return Re;
        }

        /// <summary>
        /// First of five parameterless methods, each running its own AutoDraw procedure named after
        /// a market. They differ only in the procedure name, and each returns an empty table if its
        /// call throws.
        /// </summary>
        public DataTable AutoDrawIndia()
        {
            DataTable Re = new DataTable();
            try
            {
                var cmd = new SqlCommand("AutoDrawIndia")
                {
                    CommandType = CommandType.StoredProcedure
                };
                Re = new SqlHelper().GetDataTable(cmd);
            }
            catch (Exception ex)
            {
                ex.Log(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
            }
            return Re;
        }

        /// <summary>
        /// Same pattern as AutoDrawIndia, running AutoDrawGlobal.
        /// </summary>
        public DataTable AutoDrawGlobal()
        {
            DataTable Re = new DataTable();
            try
            {
                var cmd = new SqlCommand("AutoDrawGlobal")
                {
                    CommandType = CommandType.StoredProcedure
                };
                Re = new SqlHelper().GetDataTable(cmd);
            }
            catch (Exception ex)
            {
                ex.Log(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
            }
            return Re;
        }

        /// <summary>
        /// Same pattern, running AutoDrawChina.
        /// </summary>
        public DataTable AutoDrawChina()
        {
            DataTable Re = new DataTable();
            try
            {
                var cmd = new SqlCommand("AutoDrawChina")
                {
                    CommandType = CommandType.StoredProcedure
                };
                Re = new SqlHelper().GetDataTable(cmd);
            }
            catch (Exception ex)
            {
                ex.Log(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
            }
            return Re;
        }

        /// <summary>
        /// Same pattern, running AutoDrawBrazil.
        /// </summary>
        public DataTable AutoDrawBrazil()
        {
            DataTable Re = new DataTable();
            try
            {
                var cmd = new SqlCommand("AutoDrawBrazil")
                {
                    CommandType = CommandType.StoredProcedure
                };
                Re = new SqlHelper().GetDataTable(cmd);
            }
            catch (Exception ex)
            {
                ex.Log(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
            }
            return Re;
        }

        /// <summary>
        /// Same pattern, running AutoDrawMexico.
        /// </summary>
        public DataTable AutoDrawMexico()
        {
            DataTable Re = new DataTable();
            try
            {
                var cmd = new SqlCommand("AutoDrawMexico")
                {
                    CommandType = CommandType.StoredProcedure
                };
                Re = new SqlHelper().GetDataTable(cmd);
            }
            catch (Exception ex)
            {
                ex.Log(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
            }
            return Re;
        }
        /// <summary>
        /// Reads the sweepstake offered to one panelist through dbo.GetPanelistSweepsTakesDetails
        /// and maps the first row onto a WASweepstake. The procedure signals refusal by returning
        /// an ErrorMessage column: the column's presence, not its value, sets Status false and
        /// copies the message. A null or empty table gives Status false with a fixed message.
        /// Exceptions are rethrown instead of logged.
        /// </summary>
        public WASweepstake GetSweepstakes(string panelistId)
        {
            WASweepstake oWASweepstake = new WASweepstake();
            try
            {
                DataTable dt = new DataTable();
                var cmd = new SqlCommand("dbo.GetPanelistSweepsTakesDetails")
                {
                    CommandType = CommandType.StoredProcedure
                };
                // panelistId arrives as a string and goes through the ToIntSafe extension before
                // being sent as @PanelistID.
                cmd.Parameters.AddWithValue("@PanelistID", panelistId.ToIntSafe());
                var sql = new SqlHelper();
                dt = sql.GetDataTable(cmd);
                // Only the first row is ever read; any further rows are ignored.
                if (dt != null && dt.Rows.Count > 0)
                {
                    // The error branch returns at once, so none of the draw fields below are
                    // filled when a message is present.
                    if (dt.Columns["ErrorMessage"] != null)
                    {
                        oWASweepstake.Status = false;
                        oWASweepstake.Message = dt.Rows[0]["ErrorMessage"].ToStringSafe();
                        return oWASweepstake;
                    }
                    else
                    {
                        // These column names must match the procedure's result set exactly. A
                        // missing column makes the DataRow indexer throw, and the catch below
                        // passes that exception on.
                        oWASweepstake.DrawMarketGroupID = dt.Rows[0]["DrawMarketGroupID"].ToIntSafe();
                        oWASweepstake.DrawName = dt.Rows[0]["DrawName"].ToStringSafe();
                        oWASweepstake.TicketValue = dt.Rows[0]["TicketValue"].ToIntSafe();
                        oWASweepstake.AvailablePoints = dt.Rows[0]["AvailablePoints"].ToIntSafe();
                        oWASweepstake.Status = true;
                    }
                }
                else { oWASweepstake.Status = false; oWASweepstake.Message = "No Sweepstakes available."; return oWASweepstake; }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            return oWASweepstake;
        }
        /// <summary>
        /// Buys NumberofTickets tickets for a panelist in one draw-market group through
        /// PanelistSweepstakesTicketSave and maps the first result row onto a WASweepsTakeSave. As
        /// in GetSweepstakes, an ErrorMessage column marks failure. Unlike GetSweepstakes, a null
        /// or empty table sets nothing, so Status and Message keep whatever defaults
        /// WASweepsTakeSave gives them.
        /// </summary>
        public WASweepsTakeSave BuyTicket(string PanelistId, int NumberofTickets, int DrawMarketGroupID)
        {
            WASweepsTakeSave oWASweepsTakeSave = new WASweepsTakeSave();

            try
            {
                DataTable dt = new DataTable();
                var cmd = new SqlCommand("PanelistSweepstakesTicketSave")
                {
                    CommandType = CommandType.StoredProcedure
                };
                cmd.Parameters.AddWithValue("@PanelistID", PanelistId.ToIntSafe());
                cmd.Parameters.AddWithValue("@NumberOfTickets", NumberofTickets);
                cmd.Parameters.AddWithValue("@DrawMarketGroupID", DrawMarketGroupID);
                var sql = new SqlHelper();
                dt = sql.GetDataTable(cmd);
                if (dt != null && dt.Rows.Count > 0)
                {
                    if (dt.Columns["ErrorMessage"] != null)
                    {
                        oWASweepsTakeSave.Status = false;
                        oWASweepsTakeSave.Message = dt.Rows[0]["ErrorMessage"].ToStringSafe();
                    }
                    else
                    {
                        oWASweepsTakeSave.Status = true;
                        // Tickets is read as one string, and the name, email, language and draw
                        // fields all come from the same first row.
                        oWASweepsTakeSave.Tickets = dt.Rows[0]["Tickets"].ToStringSafe();
                        oWASweepsTakeSave.TicketValue = dt.Rows[0]["TicketValue"].ToIntSafe();
                        oWASweepsTakeSave.FirstName = dt.Rows[0]["FirstName"].ToStringSafe();
                        oWASweepsTakeSave.LastName = dt.Rows[0]["LastName"].ToStringSafe();
                        oWASweepsTakeSave.LanguagePreference = dt.Rows[0]["LanguagePreference"].ToIntSafe();
                        oWASweepsTakeSave.Email = dt.Rows[0]["Email"].ToStringSafe();
                        oWASweepsTakeSave.DrawId = dt.Rows[0]["DrawId"].ToIntSafe();
                        oWASweepsTakeSave.DrawName = dt.Rows[0]["DrawName"].ToStringSafe();
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions reach the caller here, unlike the logging catches used by the
                // DataTable and bool methods above.
                throw ex;
            }
            return oWASweepsTakeSave;
        }
    }
}
