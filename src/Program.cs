/*
 * Reads a production order number and a commit flag from app settings, connects to an SAP Business
 * One company through the DI API, and sets that order's status to closed inside a transaction. It
 * times only the Update call and prints the elapsed seconds with the result, or prints the
 * connection error. The transaction is committed only when the commit setting is exactly "true"
 * and is otherwise rolled back, so a run can try the close without keeping it. The finally block
 * disconnects and releases the COM object, and the program then waits for Enter.
 */
using System;
using System.Configuration;
using SAPbobsCOM;

namespace CloseProductionOrder
{
    class Program
    {
        static void Main(string[] args)
        {
            // This runs before the try, so a missing or non-numeric setting throws from Main
            // without the catch below.
            int poNumber = Int32.Parse(ConfigurationManager.AppSettings["poNumber"]);
            // The comparison is case-sensitive, so "True" or "TRUE" gives a rollback.
            bool commit = ConfigurationManager.AppSettings["commit"] == "true";

            Company oCompany = null;

            try
            {
                oCompany = new Company();

                oCompany.Server = "sql-server.example";
                oCompany.CompanyDB = "SBO_DEMO_TEST";
                oCompany.UseTrusted = false;
                oCompany.DbUserName = "dbuser";
                oCompany.DbPassword = "<DB_PASSWORD>";
                oCompany.UserName = "manager";
                oCompany.Password = "<PASSWORD>";
                oCompany.DbServerType = BoDataServerTypes.dst_MSSQL2012;
                oCompany.LicenseServer = "license-server.example:30000";

                // Connect returns 0 on success and a nonzero error code otherwise.
                bool connected = oCompany.Connect() == 0;
                
                if (!connected)
                {
                    Console.WriteLine("Error occured with code: " + oCompany.GetLastErrorCode() + " " + oCompany.GetLastErrorDescription());
                }
                else
                {
                    Console.WriteLine("Closing production order " + poNumber + " with commit=" + commit);
                    oCompany.StartTransaction();

                    var oProductionOrder = oCompany.GetBusinessObject(BoObjectTypes.oProductionOrders) as ProductionOrders;

                    oProductionOrder.GetByKey(poNumber);
                    oProductionOrder.ProductionOrderStatus = BoProductionOrderStatusEnum.boposClosed;

                    var startTime = System.DateTime.Now;
                    
                    bool updated = oProductionOrder.Update() == 0;

                    if (!updated)
                    {
                        var endTime = System.DateTime.Now;
                        TimeSpan diffTime = endTime - startTime;

                        Console.WriteLine("(After " + diffTime.TotalSeconds + " seconds) Error occured with code: " + oCompany.GetLastErrorCode() + " " + oCompany.GetLastErrorDescription());
                    }
                    else
                    {
                        var endTime = System.DateTime.Now;
                        TimeSpan diffTime = endTime - startTime;

                        Console.WriteLine("(After " + diffTime.TotalSeconds + " seconds) Production order closed");
                    }

                    // With commit=false, the update above succeeds or fails but the change is
                    // discarded.
                    oCompany.EndTransaction(commit ? BoWfTransOpt.wf_Commit : BoWfTransOpt.wf_RollBack);
                    oCompany.Disconnect();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
            finally
            {
                if (oCompany != null)
                {
                    try
                    {
                        // The finally block runs on both the normal path and after exceptions, so
                        // disconnect and COM release happen either way.
                        oCompany.Disconnect();
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(oCompany);
                        oCompany = null;
                        Console.WriteLine("Disconnected!");
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.ToString());
                    }
                }
            }

            Console.WriteLine("Press <ENTER> to close...");
            Console.ReadLine();
        }
    }
}
