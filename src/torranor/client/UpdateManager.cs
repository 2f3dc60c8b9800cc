/*
 * Polls a read-only SQLite database named sysstate in the torranor.com folder under common
 * application data. It keeps in-memory snapshots of processes with their network connections,
 * recent log entries, daily stats and a rolling history of total send and receive rates. Each
 * OnThreadLoop pass reloads all of these. Every loader builds a fresh list outside the lock and
 * then swaps the reference under _lock, so a reader sees either the old list or the new one, never
 * a half-filled one. The public List and Get methods copy items under the same lock and return the
 * copies, so callers can read them without locking.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SQLite;

using System.Windows.Forms;





namespace torranor.client
{
    public class UpdateManager : SqLiteBase
    {
        #region Public Functions




        /// <summary>
        /// Sets Interval to 1000 before deferring to the base startup, whose result is returned
        /// unchanged.
        /// </summary>
        protected override bool OnStartup()
        {
            Interval = 1000;

            return base.OnStartup();
        }

        /// <summary>
        /// Returns copies, so a caller's edits never reach _logHistory and a later reload does not
        /// change what the caller holds.
        /// </summary>
        public List<EasyLogEntry> ListLogEntries()
        {
            List<EasyLogEntry> list = new List<EasyLogEntry>();
            lock (_lock)
            {
                foreach (EasyLogEntry entry in this._logHistory)
                {
                    list.Add(new EasyLogEntry(entry));
                }
            }
            return list;
        }


        /// <summary>
        /// Each copy also duplicates its Connections list item by item, so the returned processes
        /// share no objects with the snapshot.
        /// </summary>
        public List<EasyProcess> ListProcesses()
        {
            List<EasyProcess> list = new List<EasyProcess>();
            lock (_lock)
            {
                foreach (EasyProcess process in this._processes)
                {
                    list.Add(new EasyProcess(process));
                }
            }
            return list;
        }

        public List<EasyConnection> ListConnections()
        {
            List<EasyConnection> list = new List<EasyConnection>();
            lock (_lock)
            {
                foreach (EasyConnection connection in this._connections)
                {
                    list.Add(new EasyConnection(connection));
                }
            }
            return list;
        }


        /// <summary>
        /// The loaders replace these lists wholesale instead of changing them in place; only
        /// _dataHistory is changed in place, and only under _lock.
        /// </summary>
        protected List<EasyConnection> _connections = new List<EasyConnection>();
        protected List<EasyProcess> _processes = new List<EasyProcess>();

        /// <summary>
        /// Oldest tick first, capped at 500 entries by loadProcesses.
        /// </summary>
        protected Queue<EasyDataTick> _dataHistory = new Queue<EasyDataTick>();

        private List<EasyLogEntry> _logHistory = new List<EasyLogEntry>();


        /// <summary>
        /// Date holds year*10000 + month*100 + day, as built by getStat: day 7 of month 3 adds 307
        /// to year*10000.
        /// </summary>
        public class Stat
        {

            public enum StatType
            {
                None = -1,
                ThreatCount = 0
            }

            public int Date = 0;
            public StatType Type = StatType.None;
            public int Count = 0;
        }

        List<Stat> _statsList = new List<Stat>();


        /// <summary>
        /// Any failure, such as a missing file, a locked database or an unexpected column type, is
        /// swallowed, and the previous snapshots stay in place. The base result is returned either
        /// way.
        /// </summary>
        protected override bool OnThreadLoop()
        {
            try
            {

                string common = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);

                using (SQLiteConnection cnn = new SQLiteConnection(String.Format("Data Source={0}\\torranor.com\\sysstate;Read Only=True;", common)))
                {
                    cnn.Open();
                    // loadProcesses also loads connections, so processes and connections come from
                    // the same open connection in one pass.
                    loadProcesses(cnn);
                    loadLogs(cnn);
                    loadStats(cnn);
                }

            }
            catch (Exception)
            {
            }

            return base.OnThreadLoop();
        }


        public int getStat(Stat.StatType type, int def = 0)
        {
            // Uses local time, so today's key changes at local midnight.
            int date = DateTime.Now.Year * 10000 + DateTime.Now.Month * 100 + DateTime.Now.Day;
            return (getStat(date, type, def));
        }

        public int getStat(int date, Stat.StatType type, int def = 0)
        {
            lock (_lock)
            {
                // If several rows share a date and type, the first one in query order wins; with
                // no match, def is returned.
                Stat stat = _statsList.Where(s => s.Type == type && s.Date == date).FirstOrDefault();
                if (stat == null)
                    return def;
                return (stat.Count);
            }
        }




        private void loadStats(SQLiteConnection cnn)
        {

            List<Stat> stats = new List<Stat>();
            // Only the 500 newest rows are kept, so getStat returns the default for anything
            // older. select * relies on the column order date, type, count.
            using (SQLiteDataReader reader = GetDataReader(cnn, "select * from stats order by date desc,typeId desc limit 500"))
            {
                while (reader.Read())
                {
                    int date = reader.GetInt32(0);
                    // The integer is cast without checking, so a type id outside the enum is kept
                    // as an unnamed StatType value.
                    Stat.StatType type = (Stat.StatType)reader.GetInt32(1);
                    int count = reader.GetInt32(2);


                    Stat s = new Stat()
                    {
                        Date = date,
                        Type = type,
                        Count = count,
                    };
                    stats.Add(s);
                }
            }

            // The list is swapped whole under the lock, so getStat never sees it half-filled.
            lock (_lock)
            {
                _statsList = stats;
            }
        }

        private void loadLogs(SQLiteConnection cnn)
        {
            List<EasyLogEntry> logs = new List<EasyLogEntry>();
            // Newest 500 log rows only; columns are read by position in the order listed below.
            using (SQLiteDataReader reader = GetDataReader(cnn, "select * from log order by datetime desc limit 500"))
            {
                while (reader.Read())
                {

                    // Id
                    // SeverityLevel
                    // TypeId
                    // UTC_Datetime
                    // Message
                    string id = reader.GetString(0);
                    int severity = reader.GetInt32(1);
                    int typeId = reader.GetInt32(2);
                    string dateString = reader.GetString(3);

                    DateTime timestamp;
                    // The parse result is ignored: an unparsable string leaves timestamp at
                    // DateTime.MinValue, which then replaces the DateTime.Now default of
                    // EasyLogEntry.
                    DateTime.TryParse(dateString, out timestamp);
                    string message = reader.GetString(4);

                    EasyLogEntry c = new EasyLogEntry()
                    {
                        Id = id,
                        Severity = severity,
                        TypeId = typeId,
                        DateTime = timestamp,
                        Message = message,
                    };

                    logs.Add(c);
                }

                // Swapped while the reader is still open, but the list is already complete at this
                // point.
                lock (_lock)
                {
                    _logHistory = logs;
                }
                reader.Close();
            }
        }
        private void loadProcesses(SQLiteConnection cnn)
        {


            using (SQLiteDataReader reader = GetDataReader(cnn, "select * from processes"))
            {
                List<EasyProcess> processes = new List<EasyProcess>();
                // One tick per reload, summing the rates of all rows: two rows sending 1.5 and 2.5
                // give DataSendRate 4.0.
                EasyDataTick tick = new EasyDataTick();
                Dictionary<int, EasyProcess> processByPid = new Dictionary<int, EasyProcess>();

                while (reader.Read())
                {

                    // Id
                    // Name
                    // ProcId
                    // Username
                    // SendRate
                    // RecvRate

                    string id = reader.GetString(0);
                    string name = reader.GetString(1);
                    int procId = reader.GetInt32(2);
                    string username = reader.GetString(3);
                    double sendRate = reader.GetDouble(4);
                    double recvRate = reader.GetDouble(5);

                    tick.DataSendRate += sendRate;
                    tick.DataRecvRate += recvRate;

                    EasyProcess e = new EasyProcess()
                    {
                        Id = id,
                        Name = name,
                        Username = username,
                        ProcId = procId,
                        SendRate = sendRate,
                        RecvRate = recvRate
                    };

                    // The first row for a ProcId claims the map slot. A later row with the same
                    // ProcId is still listed but never receives connections.
                    if (!processByPid.ContainsKey(e.ProcId))
                    {
                        processByPid.Add(e.ProcId, e);
                    }
                    processes.Add(e);
                }

                // Connections are attached to these process objects before they are published, so
                // _processes already holds its connections when the swap happens.
                loadConnections(cnn, processByPid);

                lock (_lock)
                {
                    _processes = processes;

                    _dataHistory.Enqueue(tick);
                    // Keeps at most 500 ticks: the 501st enqueue drops the oldest one.
                    while (_dataHistory.Count > 500)
                    {
                        _dataHistory.Dequeue();
                    }
                }
                reader.Close();
            }
        }


        /// <summary>
        /// Copies the ticks under the lock, then reverses them outside it, so the result runs from
        /// newest to oldest.
        /// </summary>
        public List<EasyDataTick> GetTickHistory()
        {
            List<EasyDataTick> ticks = new List<EasyDataTick>();
            lock (_lock)
            {
                foreach (EasyDataTick tick in _dataHistory)
                {
                    ticks.Add(new EasyDataTick(tick));
                }
            }

            ticks.Reverse();
            return ticks;
        }

        /// <summary>
        /// Fills each matching process's Connections list in place and publishes the full
        /// connection list separately.
        /// </summary>
        private void loadConnections(SQLiteConnection cnn, Dictionary<int, EasyProcess> processes)
        {
            using (SQLiteDataReader reader = GetDataReader(cnn, "select * from connections"))
            {
                List<EasyConnection> connections = new List<EasyConnection>();

                while (reader.Read())
                {
                    // Id
                    // ProcId
                    // DataSent
                    // DataRecv
                    // SendRate
                    // RecvRate
                    // Host
                    // Port
                    // IP
                    string id = reader.GetString(0);
                    int procId = reader.GetInt32(1);
                    // Byte totals are 64-bit, as they pass 2 GB.
                    long dataSent = reader.GetInt64(2);
                    long dataRecv = reader.GetInt64(3);
                    double sendRate = reader.GetDouble(4);
                    double recvRate = reader.GetDouble(5);
                    string host = reader.GetString(6);
                    int port = reader.GetInt32(7);
                    string ip = reader.GetString(8);

                    // The int port is cast to UInt32 as stored; the byte counters keep the 64-bit
                    // values read above.
                    EasyConnection c = new EasyConnection()
                    {
                        Id = id,
                        ProcId = procId,
                        DataRecv = dataRecv,
                        DataSent = dataSent,
                        Host = host,
                        Port = (UInt32)port,
                        IP = ip,
                        SendRate = sendRate,
                        RecvRate = recvRate,
                    };

                    // A connection whose ProcId matches no process is still kept in _connections,
                    // with ProcessId left null.
                    if (processes.ContainsKey(procId))
                    {
                        processes[procId].Connections.Add(c);
                        // ProcessId links to the process's string Id, which is separate from the
                        // numeric ProcId.
                        c.ProcessId = processes[procId].Id;
                    }
                    connections.Add(c);
                }

                lock (_lock)
                {
                    _connections = connections;
                }
                reader.Close();
            }
        }





        /// <summary>
        /// Total send and receive rates for one reload, summed over all process rows.
        /// </summary>
        public class EasyDataTick
        {
            public double DataSendRate = 0;
            public double DataRecvRate = 0;

            public EasyDataTick()
            {

            }

            /// <summary>
            /// Copy constructor used by GetTickHistory so callers cannot change the queued ticks.
            /// </summary>
            public EasyDataTick(EasyDataTick src)
            {
                this.DataSendRate = src.DataSendRate;
                this.DataRecvRate = src.DataRecvRate;
            }
        }

        public class EasyConnection
        {
            public string Id = null;
            public string ProcessId = null;
            public string Host = null;
            public UInt32 Port = 0;
            public int ProcId = 0;
            public string IP = string.Empty;
            public long DataSent = 0;
            public long DataRecv = 0;
            public double SendRate = 0;
            public double RecvRate = 0;

            public EasyConnection()
            {

            }

            /// <summary>
            /// Field-by-field copy; every field is a value or a string, so the copy shares nothing
            /// mutable with src.
            /// </summary>
            public EasyConnection(EasyConnection src)
            {
                this.Id = src.Id;
                this.ProcessId = src.ProcessId;
                this.ProcId = src.ProcId;
                this.Host = src.Host;
                this.Port = src.Port;
                this.IP = src.IP;
                this.DataSent = src.DataSent;
                this.DataRecv = src.DataRecv;
                this.SendRate = src.SendRate;
                this.RecvRate = src.RecvRate;
            }
        }

        public class EasyProcess
        {
            public string Id = null;
            public int ProcId = 0;
            public string Name = null;
            public string Username = null;
            /// <summary>
            /// Filled by loadConnections; the copy constructor rebuilds this list with copied
            /// connections rather than sharing it.
            /// </summary>
            public List<EasyConnection> Connections = new List<EasyConnection>();
            public double SendRate = 0;
            public double RecvRate = 0;

            public EasyProcess()
            {

            }

            public EasyProcess(EasyProcess src)
            {
                this.Id = src.Id;
                this.ProcId = src.ProcId;
                this.Name = src.Name;
                this.Username = src.Username;
                this.SendRate = src.SendRate;
                this.RecvRate = src.RecvRate;
                foreach (EasyConnection connection in src.Connections)
                {
                    this.Connections.Add(new EasyConnection(connection));
                }
            }
        }

        public class EasyLogEntry
        {
            public string Id = null;
            public int Severity = 0;
            public int TypeId = 0;
            public string Message = null;
            /// <summary>
            /// Defaults to the time of construction, but loadLogs always overwrites it with the
            /// parsed value.
            /// </summary>
            public DateTime DateTime = DateTime.Now;

            public EasyLogEntry()
            {

            }

            public EasyLogEntry(EasyLogEntry src)
            {
                this.Id = src.Id;
                this.Severity = src.Severity;
                this.TypeId = src.TypeId;
                this.DateTime = src.DateTime;
                this.Message = src.Message;
            }
        }

        #endregion
    }
}
