using System;
using System.Collections.Generic;
using GeniusExcel.Core.ExcelASMX;
using GeniusExcel.Core.MetaDataASMX;
using GeniusExcel.Core;

namespace Dortedex.Genius.GeniusExcel
{
    /// <summary>
    /// Builds the typed metadata tree from the service's data set: services hold operations, and
    /// operations hold input parameters and result columns.
    /// </summary>
    public class ServiceObjectConverter
    {
        /// <summary>
        /// Converts Web Service and Execution Object Genius Excel data objects into 
        /// strongly-typed objects for use in an applicaton.
        /// </summary>
        /// <returns>
        /// SortedDictionary<String, Service> - a key-value pair of the service name (serviceName) and the Service metadata
        /// object (service)
        /// </returns>
        public static SortedDictionary<String, Service> ToServices(string serverID, global::GeniusExcel.Core.ExcelASMX.ExcelWebServices excelWebServices)
        {
            SortedDictionary<String, Service> services = new SortedDictionary<string, Service>();

            // One entry per web service row, keyed and sorted by service name.
            foreach (global::GeniusExcel.Core.ExcelASMX.ExcelWebServices.WebServiceRow webServiceRow in excelWebServices.WebService)
            {
                // A second row with the same name makes Add throw, so the whole conversion fails.
                services.Add(webServiceRow.Name, ToService(serverID, webServiceRow));
            }

            return services;
        }

        /// <summary>
        /// Converts a web service and execution object Genius Excel data object into 
        /// a strongly-typed GnessExcel web meta-data object for use in the Genius Excel 
        /// web service proxy.
        /// </summary>
        /// <returns>
        /// Service - a strongly-typedweb Genius Excel meta-data object.
        /// </returns>
        public static Service ToService(string serverID, global::GeniusExcel.Core.ExcelASMX.ExcelWebServices.WebServiceRow webServiceRow)
        {
            try
            {
                Service service = new Service(
                    serverID
                    , webServiceRow.ID
                    , webServiceRow.Name
                    , webServiceRow.Description);

                foreach (global::GeniusExcel.Core.ExcelASMX.ExcelWebServices.WebMethodRow method in webServiceRow.WebMethods())
                {
                    // A duplicate method name within one service throws, and the rethrow passes it
                    // to the caller unchanged.
                    service.Operations.Add(method.Name, ToOperation(serverID, webServiceRow.Name, method));
                }
                return service;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// The serviceID argument receives the service name from ToService, not the service row ID.
        /// </summary>
        public static Operation ToOperation(string serverID, string serviceID, global::GeniusExcel.Core.ExcelASMX.ExcelWebServices.WebMethodRow webMethodRow)
        {

            Operation operation = new Operation(
                serverID
                , serviceID
                , webMethodRow.ID
                , webMethodRow.Name
                , webMethodRow.Description
                , webMethodRow.SystemType
                , webMethodRow.UseCache
                , webMethodRow.CacheDuration);

            foreach (var param in webMethodRow.GetInputParameterRows())
            {
                try
                {
                    // Input parameters are keyed by ordinal. A parameter that fails to convert, or
                    // repeats an ordinal already added, is skipped. The first parameter for an
                    // ordinal is kept.
                    operation.InputParameters.Add(param.Ordinal, ToInputParameter(param));
                }
                catch (Exception)
                {
                    continue;
                }
            }

            // Only Query operations get result columns. Every other operation type keeps an empty
            // Columns collection.
            if (operation.OperationType == OperationType.Query)
            {
                foreach (var column in webMethodRow.GetColumnRows())
                {
                    // Unlike input parameters, a duplicate column ordinal throws here and aborts
                    // the whole operation.
                    operation.Columns.Add(column.Ordinal, ToColumn(column));
                }
            }

            return operation;
        }

        public static Column ToColumn(global::GeniusExcel.Core.ExcelASMX.ExcelWebServices.ColumnRow columnRow)
        {
            return new Column(columnRow.Name, columnRow.SystemType, columnRow.Ordinal);
        }

        public static InputParameter ToInputParameter(global::GeniusExcel.Core.ExcelASMX.ExcelWebServices.InputParameterRow inputParameterRow)
        {
            return new InputParameter(inputParameterRow.Name, inputParameterRow.Description, inputParameterRow.SystemType, inputParameterRow.Ordinal);
        }
    }
}
