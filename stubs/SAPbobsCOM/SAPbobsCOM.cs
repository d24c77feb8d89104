// Stand-in for SAP's DI API (SAPbobsCOM). The company database is a text file named after
// CompanyDB, one production order a line: its number and status name. No licence is checked.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SAPbobsCOM
{
    public enum BoDataServerTypes
    {
        dst_MSSQL2012
    }

    public enum BoObjectTypes
    {
        oProductionOrders
    }

    public enum BoProductionOrderStatusEnum
    {
        boposReleased,
        boposClosed
    }

    public enum BoWfTransOpt
    {
        wf_Commit,
        wf_RollBack
    }

    public class Company
    {
        public string Server { get; set; }
        public string CompanyDB { get; set; }
        public bool UseTrusted { get; set; }
        public string DbUserName { get; set; }
        public string DbPassword { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public BoDataServerTypes DbServerType { get; set; }
        public string LicenseServer { get; set; }

        internal Dictionary<int, BoProductionOrderStatusEnum> Orders;
        internal Dictionary<int, BoProductionOrderStatusEnum> Transaction;
        int lastErrorCode;
        string lastErrorDescription;

        /// <summary>
        /// Connect here only checks that the CompanyDB file exists and ignores the server, user
        /// names and passwords, unlike the real DI API, which rejects a wrong login.
        /// </summary>
        public int Connect()
        {
            if (!File.Exists(CompanyDB + ".txt"))
            {
                return SetError(-1, "Company database " + CompanyDB + " not found");
            }

            Orders = File.ReadAllLines(CompanyDB + ".txt").Select(line => line.Split(' ')).ToDictionary(
                field => Int32.Parse(field[0]),
                field => (BoProductionOrderStatusEnum)Enum.Parse(typeof(BoProductionOrderStatusEnum), field[1]));
            return 0;
        }

        public void Disconnect()
        {
            Orders = null;
            Transaction = null;
        }

        public int GetLastErrorCode()
        {
            return lastErrorCode;
        }

        public string GetLastErrorDescription()
        {
            return lastErrorDescription;
        }

        public void StartTransaction()
        {
            Transaction = new Dictionary<int, BoProductionOrderStatusEnum>(Orders);
        }

        public void EndTransaction(BoWfTransOpt option)
        {
            if (option == BoWfTransOpt.wf_Commit)
            {
                Orders = Transaction;
                File.WriteAllLines(CompanyDB + ".txt", Orders.Select(order => order.Key + " " + order.Value));
            }
            Transaction = null;
        }

        public object GetBusinessObject(BoObjectTypes type)
        {
            return new ProductionOrders(this);
        }

        internal int SetError(int code, string description)
        {
            lastErrorCode = code;
            lastErrorDescription = description;
            return code;
        }
    }

    public class ProductionOrders
    {
        readonly Company company;
        int key;
        bool loaded;

        internal ProductionOrders(Company company)
        {
            this.company = company;
        }

        public BoProductionOrderStatusEnum ProductionOrderStatus { get; set; }

        public bool GetByKey(int key)
        {
            BoProductionOrderStatusEnum status;
            loaded = company.Orders.TryGetValue(key, out status);
            this.key = key;
            ProductionOrderStatus = status;
            return loaded;
        }

        public int Update()
        {
            if (!loaded)
            {
                return company.SetError(-2, "No production order loaded to update");
            }

            // Update only writes into the copy made by StartTransaction, so it needs an open
            // transaction and is lost unless EndTransaction commits, while the real DI API updates
            // without one.
            company.Transaction[key] = ProductionOrderStatus;
            return 0;
        }
    }
}
