/*
 * Exposes the option controller to remote clients through one remoting object whose methods cover
 * projects, sample cells, measurement regions, temperature, field and continuous scans, baselines,
 * views, cell and probe calibrations, reference tables and chamber control. The two constructors
 * fill the only two fields, the controller and its logger, and no method changes them afterwards,
 * so every piece of working state lives in the controller. The Validate method and the Set or
 * Start method for one kind of record deserialize the same type, so a client can send the same
 * text to both. Replies come in four shapes: a serialized DOCError, a JSON array, a serialized
 * record, or a bare path string that is not JSON-encoded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using DilatometerOptionController.Records;
using RemoteServerInterface;
using Newtonsoft.Json;
using System.Runtime.Remoting;
using Newtonsoft.Json.Serialization;
using DilatometerOptionController.Measurement;
using DilatometerOptionController.Toolchains;

namespace DilatometerOptionController.Remoting
{
    /// <summary>
    /// Remoting front end over the option controller. Each method takes JSON text from the client,
    /// deserializes it, calls the controller and sends the result back as serialized text. Most
    /// methods catch every exception and log it, with the method name as the source. They then turn
    /// the failure into a DOCError, an empty list or an empty string, so the remote caller gets a
    /// reply instead of an exception. Methods without a try block do not follow this rule: anything
    /// thrown there reaches the caller and is not logged.
    /// </summary>
    // Not IDisposable: Mono disposes each SingleCall object after its call, and Dispose disconnects
    // the service, so no later call would find it.
    internal class RemoteServerInterface : MarshalByRefObject, IRemoteServerInterface
    {
        #region Fields
        /// <summary>
        /// Every method forwards to this controller. It is held as the interface even when the
        /// second constructor receives the concrete OptionController, and it is never reassigned
        /// after construction.
        /// </summary>
        readonly IOptionController controller;
        /// <summary>
        /// Both constructors read this once from controller.Logger, so the catch blocks log through
        /// the controller's own logger without calling the controller again after it has failed.
        /// </summary>
        readonly IDOCErrorLogger logger;
        #endregion
        #region Constructors
        /// <summary>
        /// Remoting creates server-activated objects through the parameterless constructor, so this
        /// one reads the static Program.controller. That field must be set before the first client
        /// call: a null controller makes the Logger read throw NullReferenceException while the
        /// object is being activated.
        /// </summary>
        public RemoteServerInterface()
        {
            controller = Program.controller;
            logger = controller.Logger;
        }

        /// <summary>
        /// Lets the host pass a controller directly instead of relying on the static field. A null
        /// argument fails the same way, at the Logger read.
        /// </summary>
        public RemoteServerInterface(OptionController _controller)
        {
            controller = _controller;
            logger = controller.Logger;
        }
        #endregion
        #region Object Methods

        /// <summary>
        /// Stops this object from receiving further remote calls through its registered channels.
        /// Clients that still hold a proxy to it get a RemotingException on their next call.
        /// </summary>
        public void Dispose()
        {
            RemotingServices.Disconnect(this);
        }

        /// <summary>
        /// Returning null gives the object an infinite lease, so the remoting lease manager never
        /// reclaims it, however long clients stay idle. Otherwise the default lease would expire
        /// after a period without calls.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        #endregion
        #region Launch Page
        /// <summary>
        /// The JsonException catch has to come before the Exception catch because C# requires the
        /// narrower catch first. Both branches log a Fatal error and differ only in the message. On
        /// any failure the reply is the empty string, not "[]", so clients must check for empty
        /// text before parsing.
        /// </summary>
        public String GetRecentProjects()
        {
            var projects = "";
            try
            {
                // The result and its serialization share the try, so a serializer failure on the
                // project list ends up in the JsonException branch rather than reaching the
                // caller.
                projects = JsonConvert.SerializeObject(controller.GetRecentProjects());
            }
            catch (JsonException exc)
            {

                var derror = new DOCError("Unable convert project array to json format. Failed with JSON exception: " + exc.Message, DOCError.ErrorSeverity.Fatal);
                logger.LogError(derror, "GetRecentProjects");
            } catch (Exception e)
            {
                var derror = new DOCError("GetRecentProjects failed with exception: " + e.Message, DOCError.ErrorSeverity.Fatal);
                logger.LogError(derror, "GetRecentProjects");
            }
            
            return projects;

        }

        /// <summary>
        /// The folder path is passed through unchanged. The reply is the controller's DOCError,
        /// serialized, or a Fatal DOCError built from the exception. If the controller returns
        /// null, Json.NET writes the text "null".
        /// </summary>
        public String CreateNewProject(string emptyFolderPath)
        {
            DOCError error;
            try
            {
                error = controller.CreateNewProject(emptyFolderPath);
            } catch (Exception e)
            {
                error = new DOCError("CreateNewProject failed with exception: " + e.Message, DOCError.ErrorSeverity.Fatal);
                logger.LogError(error, "CreateNewProject");
            }
            
            return JsonConvert.SerializeObject(error);
        }


        /// <summary>
        /// Same shape as CreateNewProject: the controller's DOCError or a Fatal one built from the
        /// caught exception, serialized either way. The reply is therefore JSON object text or
        /// "null", never the empty string.
        /// </summary>
        public String CloseProject()
        {
            DOCError error;
            try
            {
                error = controller.CloseProject();
            } catch (Exception e)
            {
                error = new DOCError("Close Project failed with exception: " + e.Message, DOCError.ErrorSeverity.Fatal);
                logger.LogError(error, "CloseProject");

            }
            
            return JsonConvert.SerializeObject(error);
        }

        public String OpenProject(string folderPath)
        {
            // The list starts non-null so the catch can add to it. When the controller throws, the
            // assignment below is skipped and this list gets the single Fatal error, so the reply
            // is an array with one element.
            IList<DOCError> errors = new List<DOCError>();
            
            try
            {
                // On success the reply is exactly the controller's list, which may be empty. An
                // empty array is the only reply that carries no errors.
                errors = controller.OpenProject(folderPath);
            } catch (Exception e)
            {
                errors.Add(new DOCError("Open Project failed with exception: " + e.Message, DOCError.ErrorSeverity.Fatal));
                // LogErrors takes the whole list, but on this path the list holds just the one
                // error added above.
                logger.LogErrors(errors, "OpenProject");
            }
            
            return JsonConvert.SerializeObject(errors);
        }

        /// <summary>
        /// Returns the controller's path as bare text, not as a JSON string literal. A path with
        /// backslashes therefore arrives unquoted and unescaped. On failure the reply is the empty
        /// string.
        /// </summary>
        public String GetCurrentProjectPath()
        {
            var path = "";
            try
            {
                path = controller.GetCurrentProjectPath();
            } catch (Exception e)
            {
                logger.LogError(new DOCError("GetCurrentProjectPath failed with exception: " + e.Message, DOCError.ErrorSeverity.Fatal), "GetCurrentProjectPath");
            }
            return path;
        }



        #endregion
        #region Sample Cell Descriptions
        /// <summary>
        /// On failure the fresh empty list is serialized, so the reply is "[]". Without reading the
        /// log, the client cannot tell a failure from an empty result.
        /// </summary>
        public String GetListOfSampleCellProperties()
        {
            IList<string> descriptions = new List<string>();
            try
            {
                descriptions = controller.GetListOfSampleCellProperties();
            } catch (Exception e)
            {
                logger.LogError(new DOCError("Close Project failed with exception: " + e.Message, DOCError.ErrorSeverity.Fatal), "GetListOfSampleCellProperties");
                
            }
            
            return JsonConvert.SerializeObject(descriptions);
        }

        /// <summary>
        /// Starts null so that a failed lookup serializes to the text "null" rather than an empty
        /// object.
        /// </summary>
        public String GetSampleCellProperties(string sampleCellPath)
        {
            SampleCellProperties description = null;
            try
            {
                description = controller.GetSampleCellProperties(sampleCellPath);
            } catch (Exception e)
            {
                logger.LogError(new DOCError("GetSampleCellProperties failed with exception: " + e.Message, DOCError.ErrorSeverity.Fatal), "GetSampleCellProperties");
            }
            
            // NullValueHandling.Ignore drops properties whose value is null, so the client sees
            // only the fields that have values.
            return JsonConvert.SerializeObject(description, Formatting.None, new JsonSerializerSettings(){NullValueHandling = NullValueHandling.Ignore});
        }

        /// <summary>
        /// Bare path text, like GetCurrentProjectPath, and the empty string on failure.
        /// </summary>
        public String GetCurrentSampleCellPath()
        {
            var path = "";
            try
            {
                path = controller.GetCurrentSampleCellPath();
            } catch (Exception e)
            {
                logger.LogError(new DOCError("GetCurrentSampleCellPath failed with exception: " + e.Message, DOCError.ErrorSeverity.Fatal), "GetCurrentSampleCellPath");
            }
            
            return path;
        }

        /// <summary>
        /// Deserializing and validating share one try, so a bad payload and a failing validator
        /// each end up as a single DOCError in the returned array.
        /// </summary>
        public String ValidateSampleCellProperties(string dictionaryOfFieldValues)
        {
            IList<DOCError> fieldErrors = new List<DOCError>();
            DOCError derror;
            
            try
            {
                // Malformed text raises JsonReaderException and is reported with Conditional
                // severity. Text that parses but does not fit SampleCellProperties raises
                // JsonSerializationException, a different JsonException subtype, and falls through
                // to the Fatal branch.
                var testDesc = JsonConvert.DeserializeObject<SampleCellProperties>(dictionaryOfFieldValues);
                fieldErrors = controller.ValidateSampleCellProperties(testDesc);
            } catch (JsonReaderException exc)
            {
                derror = new DOCError("Unable to populate Sample Cell Property, Parse error: " + exc.Message, DOCError.ErrorSeverity.Conditional);
                // fieldErrors is still the empty list from its declaration, because the throw came
                // before the controller's list was assigned. The reply therefore holds exactly
                // this one error.
                fieldErrors.Add(derror);
                logger.LogError(derror, "ValidateSampleCellProperties");
            }
            catch (Exception e)
            {
                derror = new DOCError("ValidateSampleCellProperties failed with exception: " + e.Message, DOCError.ErrorSeverity.Fatal);
                fieldErrors.Add(derror);
                logger.LogError(derror, "ValidateSampleCellProperties");
            }
            return JsonConvert.SerializeObject(fieldErrors);


        }

        /// <summary>
        /// Parse failures and controller failures both leave path as "", so the client sees only an
        /// empty path when something fails.
        /// </summary>
        public String SetSampleCellProperties(string sampleCellPath, string dictionaryOfFieldValues)
        {
            String path = "";
            try
            {
                var testDesc = JsonConvert.DeserializeObject<SampleCellProperties>(dictionaryOfFieldValues);
                // The reply is the path the controller returns, not the argument echoed back.
                path = controller.SetSampleCellProperties(sampleCellPath, testDesc);
            } catch (Exception e)
            {
                logger.LogError(new DOCError("Get SampleCellPropertes failed with exception: " + e.Message, DOCError.ErrorSeverity.Fatal), "SetSampleCellProperties");
            }

            return path;
        }
        #endregion
        #region Measurement Region
        /// <summary>
        /// Replies "[]" on failure, like the other list getters.
        /// </summary>
        public string GetListOfMeasurementRegions()
        {
            IList<string> paths = new List<string>();
            try
            {
                paths = controller.GetListOfMeasurementRegions();
            } catch (Exception e)
            {
                logger.LogError(new DOCError("GetListOfMeasurementRegions failed with exception: " + e.Message, DOCError.ErrorSeverity.Fatal), "GetListOfMeasurementRegions");
            }
            
            return JsonConvert.SerializeObject(paths);
        }

        /// <summary>
        /// Serialization with JsonRemotingConverter runs inside the try. A converter failure is
        /// therefore logged and reported the same way as a controller failure: with the empty
        /// string, not "null" or an object.
        /// </summary>
        public string GetMeasurementRegionProperties(string regionPath)
        {
            MeasurementRegion region;
            var json = "";
            try
            {
                region = controller.GetMeasurementRegionProperties(regionPath);
                json = JsonConvert.SerializeObject(region, new JsonRemotingConverter());
            } catch (Exception e)
            {
                logger.LogError(new DOCError("GetMeasurementRegionProperties failed with exception: " + e.Message, DOCError.ErrorSeverity.Fatal), "GetMeasurementRegionProperties");
            }
            return json;
        }

        /// <summary>
        /// Follows the same rules as ValidateSampleCellProperties. A JsonReaderException yields a
        /// Conditional error and any other exception a Fatal one, each as the only element of the
        /// reply array.
        /// </summary>
        public String ValidateMeasurementRegionProperties(string dictionaryOfProperties)
        {
            IList<DOCError> fieldErrors = new List<DOCError>();
            DOCError derror;
            try
            {
                // Deserialized with default settings, without the JsonRemotingConverter that
                // GetMeasurementRegionProperties serializes with.
                var region = JsonConvert.DeserializeObject<MeasurementRegion>(dictionaryOfProperties);
                fieldErrors = controller.ValidateMeasurementRegionProperties(region);
            } catch (JsonReaderException exc)
            {
                derror = new DOCError("Unable to populate MeasurementRegion, Parse error: " + exc.Message, DOCError.ErrorSeverity.Conditional);
                fieldErrors.Add(derror);
                logger.LogError(derror, "ValidateMeasurementRegionProperties");
            }
            catch (Exception e)
            {
                derror = new DOCError("ValidateMeasurementRegionProperties failed with exception: " + e.Message, DOCError.ErrorSeverity.Fatal);
                fieldErrors.Add(derror);
                logger.LogError(derror, "ValidateMeasurementRegionProperties");
            }
            return JsonConvert.SerializeObject(fieldErrors);
        }

        /// <summary>
        /// Returns the controller's region path as bare text, or "" when either parsing or the
        /// controller fails.
        /// </summary>
        public String SetMeasurementRegionProperties(string regionPath, string dictionaryOfProperties)
        {
            string path = "";
            try
            {
                var region = JsonConvert.DeserializeObject<MeasurementRegion>(dictionaryOfProperties);
                path = controller.SetMeasurementRegionProperties(regionPath, region);
            } catch (Exception e)
            {
                logger.LogError(new DOCError("SetMeasurementRegionProperties failed with exception: " + e.Message, DOCError.ErrorSeverity.Fatal), "SetMeasurementRegionProperties");
            }
            return path;
        }
        #endregion
        #region DataCollection
        /// <summary>
        /// The defaults are serialized with null properties left out, so the reply holds only the
        /// fields the controller filled in. With no try block, a failure here is not turned into a
        /// DOCError.
        /// </summary>
        public String GetDefaultScanTParams()
        {
            TempScanParams tScanParams = controller.GetDefaultScanTParams();
            return JsonConvert.SerializeObject(tScanParams, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
        }

        /// <summary>
        /// Same as GetDefaultScanTParams, for the FieldScanParams type.
        /// </summary>
        public String GetDefaultScanHParams()
        {
            FieldScanParams hScanParams = controller.GetDefaultScanHParams();
            return JsonConvert.SerializeObject(hScanParams, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
        }

        /// <summary>
        /// Same as GetDefaultScanTParams, for ContinuousMeasureParams.
        /// </summary>
        public String GetDefaultContinuousScanParams()
        {
            ContinuousMeasureParams contScanParams = controller.GetDefaultContinuousScanParams();
            return JsonConvert.SerializeObject(contScanParams, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
        }

        /// <summary>
        /// This method catches the base JsonException rather than JsonReaderException. A payload
        /// that parses but does not fit TempScanParams is therefore also reported as Conditional,
        /// while in ValidateScanHParams the same mismatch would be Fatal.
        /// </summary>
        public String ValidateScanTParams(String dictOfParams)
        {
            IList<DOCError> fieldErrors = new List<DOCError>();
            DOCError derror;
            try
            {
                var dScanParams = JsonConvert.DeserializeObject<TempScanParams>(dictOfParams);
                fieldErrors = controller.ValidateScanTParams(dScanParams);
            } catch (JsonException exc)
            {
                derror = new DOCError("Unable to populate Scan Params, Parse error: " + exc.Message, DOCError.ErrorSeverity.Conditional);
                fieldErrors.Add(derror);
                logger.LogError(derror, "ValidateScanTParams");
            }
            catch (Exception e)
            {
                derror = new DOCError("ValidateScanTParams failed with exception: " + e.Message, DOCError.ErrorSeverity.Fatal);
                fieldErrors.Add(derror);
                logger.LogError(derror, "ValidateScanTParams");
            }

            return JsonConvert.SerializeObject(fieldErrors);
        }

        /// <summary>
        /// Parse failures here are Fatal, not Conditional as in ValidateScanTParams, and the reply
        /// is a single DOCError object either way. Because the base JsonException is caught, type
        /// mismatches also get the "Json Parse error" message.
        /// </summary>
        public String StartScanT(string dictOfParams)
        {
            DOCError error;
            try
            {
                // Reads the same TempScanParams type as ValidateScanTParams, so the client can
                // send the text it has already validated.
                var dScanParams = JsonConvert.DeserializeObject<TempScanParams>(dictOfParams);
                error = controller.StartScanT(dScanParams);
            } catch (JsonException exc)
            {
                error = new DOCError("Json Parse error: " + exc.Message, DOCError.ErrorSeverity.Fatal);
                logger.LogError(error, "StartScanT");
            }
            catch (Exception e)
            {
                error = new DOCError("StartScanT failed with exception: " + e.Message, DOCError.ErrorSeverity.Fatal);
                logger.LogError(error, "StartScanT");
            }
            return JsonConvert.SerializeObject(error);
        }

        /// <summary>
        /// Only JsonReaderException counts as a parse error here. A JsonSerializationException for
        /// a mistyped field lands in the Fatal branch with the generic message.
        /// </summary>
        public String ValidateScanHParams(String dictOfParams)
        {
            IList<DOCError> fieldErrors = new List<DOCError>();
            DOCError derror;
            try
            {
                var dScanParams = JsonConvert.DeserializeObject<FieldScanParams>(dictOfParams);
                fieldErrors = controller.ValidateScanHParams(dScanParams);
            } catch (JsonReaderException exc)
            {
                derror = new DOCError("Unable to populate Scan Params, Parse error: " + exc.Message, DOCError.ErrorSeverity.Conditional);
                fieldErrors.Add(derror);
                logger.LogError(derror, "ValidateScanHParams");
            }
            catch (Exception e)
            {
                derror = new DOCError("ValidateScanHParams failed with exception: " + e.Message, DOCError.ErrorSeverity.Fatal);
                fieldErrors.Add(derror);
                logger.LogError(derror, "ValidateScanHParams");
            }

            return JsonConvert.SerializeObject(fieldErrors);
        }

        /// <summary>
        /// Unlike StartScanT, only JsonReaderException gets the parse message. Other Json.NET
        /// errors get the "StartScanH failed" message. Severity is Fatal in both branches.
        /// </summary>
        public String StartScanH(string dictOfParams)
        {
            DOCError error;
            try
            {
                var dScanParams = JsonConvert.DeserializeObject<FieldScanParams>(dictOfParams);
                error = controller.StartScanH(dScanParams);
            } catch (JsonReaderException exc)
            {
                error = new DOCError("Json parse error: " + exc.Message, DOCError.ErrorSeverity.Fatal);
                logger.LogError(error, "StartScanH");
            }
            catch (Exception e)
            {
                error = new DOCError("StartScanH failed with exception: " + e.Message, DOCError.ErrorSeverity.Fatal);
                logger.LogError(error, "StartScanH");
            }
            return JsonConvert.SerializeObject(error);
        }

        /// <summary>
        /// Same rules as ValidateScanHParams, with ContinuousMeasureParams as the payload type.
        /// </summary>
        public String ValidateContinuousScanParams(String dictOfParams)
        {
            IList<DOCError> fieldErrors = new List<DOCError>();
            DOCError derror;
            try
            {
                var contParams = JsonConvert.DeserializeObject<ContinuousMeasureParams>(dictOfParams);
                fieldErrors = controller.ValidateContinuousScanParams(contParams);
            } catch (JsonReaderException exc)
            {
                derror = new DOCError("Unable to populate Scan Params, Parse error: " + exc.Message, DOCError.ErrorSeverity.Conditional);
                fieldErrors.Add(derror);
                logger.LogError(derror, "ValidateContinuousScanParams");
            }
            catch (Exception e)
            {
                derror = new DOCError("ValidateContinuousScanParams failed with exception: " + e.Message, DOCError.ErrorSeverity.Fatal);
                fieldErrors.Add(derror);
                logger.LogError(derror, "ValidateContinuousScanParams");
            }

            return JsonConvert.SerializeObject(fieldErrors);
        }

        /// <summary>
        /// Same catch layout as StartScanH. The reply is one serialized DOCError, either from the
        /// controller or built from the exception.
        /// </summary>
        public String StartContinuousScan(string dictOfParams)
        {
            DOCError error;

            try
            {
                var dScanParams = JsonConvert.DeserializeObject<ContinuousMeasureParams>(dictOfParams);
                error = controller.StartContinuousScan(dScanParams);
            } catch (JsonReaderException exc)
            {
                error = new DOCError("Json Parse error: " + exc.Message, DOCError.ErrorSeverity.Fatal);
                logger.LogError(error, "StartContinuousScan");
            }
            catch (Exception e)
            {
                error = new DOCError("StartContinuousScan failed with exception: " + e.Message, DOCError.ErrorSeverity.Fatal);
                logger.LogError(error, "StartContinuousScan");
            }
            return JsonConvert.SerializeObject(error);
        }

        public String GetMeasurementStatus()
        {
            // Starts null so that a failed call serializes to the text "null". On success, null
            // properties are omitted from the object.
            MeasureStatus measureStatus = null;

            try
            {
                measureStatus = controller.GetMeasurementStatus();
            } catch (Exception e)
            {
                logger.LogError(new DOCError("GetMeasureStatus failed with exception: " + e.Message, DOCError.ErrorSeverity.Fatal), "GetMeasurementStatus");
            }

            String json =  JsonConvert.SerializeObject(measureStatus, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });

            return json;
        }

        /// <summary>
        /// Takes no payload and calls the controller directly. The reply is the controller's
        /// DOCError or a Fatal one built from the exception.
        /// </summary>
        public string AbortMeasurement()
        {
            DOCError error;
            try
            {
                error = controller.AbortMeasurement();
            }
            catch (Exception e)
            {
                error = new DOCError("AbortMeasurement failed with exception: " + e.Message, DOCError.ErrorSeverity.Fatal);
                logger.LogError(error, "AbortMeasurement");
            }
            return JsonConvert.SerializeObject(error);
        }

        #endregion

        #region Baseline Description
        /// <summary>
        /// Replies "[]" on failure.
        /// </summary>
        public String GetListOfBaselineTables()
        {
            IList<string> descriptions = new List<string>();
            try
            {
                descriptions = controller.GetListOfBaselineTables();
            } catch (Exception e)
            {
                logger.LogError(new DOCError("GetListOfBaselineTables failed with exception: " + e.Message, DOCError.ErrorSeverity.Fatal), "GetListOfBaselineTables");
                
            }
            
            return JsonConvert.SerializeObject(descriptions);
        }

        public string GetBaselineTable(string baselinePath)
        {
            // Follows the same null-to-"null" rule as GetSampleCellProperties, here for a
            // Baseline.
            Baseline baseline = null;
            try
            {
                baseline = controller.GetBaselineTable(baselinePath);
            } catch (Exception e)
            {
                logger.LogError(new DOCError("GetBaselineTable failed with exception: " + e.Message, DOCError.ErrorSeverity.Fatal), "GetBaselineTable");
                
            }
            string json = JsonConvert.SerializeObject(baseline, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            return json;
        }


        /// <summary>
        /// projectPath is passed through unchanged; the reply is "[]" on failure.
        /// </summary>
        public String GetDirectoryOfBaselineFiles(string projectPath)
        {
            IList<string> filePaths = new List<string>();
            try
            {
                filePaths = controller.GetDirectoryOfBaselineFiles(projectPath);
            } catch (Exception e)
            {
                logger.LogError(new DOCError("GetDirectoryOfBaselineFiles failed with exception: " + e.Message, DOCError.ErrorSeverity.Fatal), "GetDirectoryOfBaselineFiles");
                
            }
            
            return JsonConvert.SerializeObject(filePaths);
        }

        /// <summary>
        /// The controller reads a Baseline from the given file path. The reply is "null" when it
        /// throws, and null properties are omitted on success.
        /// </summary>
        public String GetBaselineTableFromFile(string filePath)
        {
            Baseline baseline = null;
            try
            {
                baseline = controller.GetBaselineTableFromFile(filePath);
            } catch (Exception e)
            {
                logger.LogError(new DOCError("GetBaselineTableFromFile failed with exception: " + e.Message, DOCError.ErrorSeverity.Fatal), "GetBaselineTableFromFile");
                
            }
            string json = JsonConvert.SerializeObject(baseline, Formatting.None, new JsonSerializerSettings{NullValueHandling =  NullValueHandling.Ignore});
            return json;
        }

        /// <summary>
        /// Uses default serializer settings, so null properties in the controller's result stay in
        /// the reply, unlike in the baseline getters above.
        /// </summary>
        public String ImportBaselineTable(string tablePath)
        {
             return JsonConvert.SerializeObject(controller.ImportBaselineTable(tablePath));
        }

        /// <summary>
        /// Here a JsonReaderException gets Fatal severity, unlike the Conditional severity the
        /// sample cell, region and scan validators use. Either way the reply array holds that one
        /// error.
        /// </summary>
        public String ValidateBaselineTable(string baselinePath, string dictionaryOfBaselineProps)
        {
            IList<DOCError> fieldErrors = new List<DOCError>();
            DOCError derror;
            try
            {
                var baseline = JsonConvert.DeserializeObject<Baseline>(dictionaryOfBaselineProps);
                // Unlike the other validators, this one passes a path to the controller along with
                // the parsed record.
                fieldErrors = controller.ValidateBaselineTable(baselinePath, baseline);
            } catch (JsonReaderException exc)
            {
                derror = new DOCError("Unable to parse baseline properties dictionary. Failed with JSON exception: " + exc.Message, DOCError.ErrorSeverity.Fatal);
                logger.LogError(derror, "ValidateBaselineTable");
                fieldErrors.Add(derror);
            } 
            catch (Exception e)
            {
                derror = new DOCError("ValidateBaselineTable failed with exception: " + e.Message, DOCError.ErrorSeverity.Fatal);
                logger.LogError(derror, "ValidateBaselineTable");
                fieldErrors.Add(derror);
            }
            
            return JsonConvert.SerializeObject(fieldErrors);
        }

        /// <summary>
        /// Both catches log a Fatal error and leave path as "". The reply cannot tell a parse
        /// failure from a controller failure; only the logged message differs.
        /// </summary>
        public String SetBaselineTable(string baselinePath, string dictionaryOfBaselineProps)
        {
            var path = "";
            try
            {
                var baseline = JsonConvert.DeserializeObject<Baseline>(dictionaryOfBaselineProps);
                  path = controller.SetBaselineTable(baselinePath, baseline);
            } catch (JsonReaderException exc)
            {
                logger.LogError(new DOCError("Unable to parse baseline properties dictionary. Failed with JSON exception: " + exc.Message, DOCError.ErrorSeverity.Fatal), "SetBaselineTable");
            }
            catch (Exception e)
            {
                logger.LogError(new DOCError("SetBaselineTable failed with exception: " + e.Message, DOCError.ErrorSeverity.Fatal), "SetBaselineTable");
            }
            return path;
        }

        public String SaveBaselineTableToMVFile(string baselinePath, string datafilePath)
        {
            // Serializes the controller's result with default settings and does not catch
            // failures.
            return JsonConvert.SerializeObject(controller.SaveBaselineTableToMVFile(baselinePath, datafilePath)); ;
        }

        /// <summary>
        /// The properties text is parsed as BaselineInterpolationParams, not Baseline. Parse
        /// failures and other exceptions both produce a Fatal DOCError, with different messages.
        /// </summary>
        public String SaveBaselineInterpolatedTableToMVFile(string baselinePath, string dictionaryOfBaselineProps, string datafilePath)
        {
            DOCError error;
            try
            {
                var baselineProps = JsonConvert.DeserializeObject<BaselineInterpolationParams>(dictionaryOfBaselineProps);
                error = controller.SaveBaselineInterpolatedTableToMVFile(baselinePath, baselineProps, datafilePath);
            } catch (JsonReaderException exc)
            {
                error = new DOCError("Unable to parse baseline properties dictionary. Failed with JSON exception: " + exc.Message, DOCError.ErrorSeverity.Fatal);
                logger.LogError(error, "SaveBaselineInterpolatedTableToMVFile");
            }
            catch (Exception e)
            {
                error = new DOCError("SaveBaselineInterpolatedTableToMVFile failed with exception: " + e.Message, DOCError.ErrorSeverity.Fatal);
                logger.LogError(error, "SaveBaselineInterpolatedTableToMVFile");
            }
            return JsonConvert.SerializeObject(error); ;
        }

        /// <summary>
        /// typeTorH is passed to the controller unchanged, and null properties are left out of the
        /// reply.
        /// </summary>
        public String GetDefaultGenerateBaselineParams(string typeTorH)
        {
            var bParams = controller.GetDefaultGenerateBaselineParams(typeTorH);
            return (JsonConvert.SerializeObject(bParams, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }));
        }

        /// <summary>
        /// This is the only Validate method whose failure reply is "" rather than an array holding
        /// the error. When anything throws, the serialization inside the try is skipped, so clients
        /// expecting an array must allow for empty text.
        /// </summary>
        public String ValidateGenerateBaselineTable(string baselinePath, string parms)
        {
            var json = "";
            try
            {
                var bParams = JsonConvert.DeserializeObject<BaselineGeneratorParams>(parms);
                var errors = controller.ValidateGenerateBaselineTable(baselinePath, bParams);
                json = JsonConvert.SerializeObject(errors);
            } 
            catch (Exception e)
            {
                logger.LogError(new DOCError("ValidateGenerateBaselineTable failed with exception: " + e.Message, DOCError.ErrorSeverity.Fatal), "ValidateGenerateBaselineTable");
            }
            return json;
        }

        /// <summary>
        /// Returns the controller's path as bare text, or "" on any failure.
        /// </summary>
        public String GenerateBaselineTable(string baselinePath, string baselineGenerateParams)
        {
            var path = "";
            try
            {
                var bParams = JsonConvert.DeserializeObject<BaselineGeneratorParams>(baselineGenerateParams);
                path = controller.GenerateBaselineTable(baselinePath, bParams);
  
            } catch (Exception e)
            {
                logger.LogError(new DOCError("GenerateBaselineTable failed with exception: " + e.Message, DOCError.ErrorSeverity.Fatal), "GenerateBaselineTable");
            }
            return (path);
        }

        /// <summary>
        /// Serialization runs inside the try, so any failure, including one in the serializer,
        /// gives "".
        /// </summary>
        public string GetGeneratingBaselineTables()
        {
            var json = "";
            try
            {
                json = JsonConvert.SerializeObject(controller.GetGeneratingBaselineTables());
            } catch (Exception e)
            {
                logger.LogError(new DOCError("GetGeneratingBaselines failed with exception: " + e.Message, DOCError.ErrorSeverity.Fatal), "GetGeneratingBaselineTables");
            }
            return json;
        }
        #endregion

        #region Views
        /// <summary>
        /// projectPath is passed through unchanged; the reply is "[]" on failure.
        /// </summary>
        public String GetListOfViews(string projectPath)
        {
            IList<string> viewPaths = new List<string>();
            try
            {
                viewPaths = controller.GetListOfViews(projectPath);
            } catch (Exception e)
            {
                logger.LogError(new DOCError("GetListOfViews failed with exception: " + e.Message, DOCError.ErrorSeverity.Fatal), "GetListOfViews");
            }
            
            return JsonConvert.SerializeObject(viewPaths);
        }

        public string GetDefaultViewProperties(string type)
        {
            // The only converter in these settings is ViewRecordJsonConverter, so it controls how
            // the view defaults are written. Null properties are omitted.
            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.Converters.Clear();
            settings.Converters.Add(new ViewRecordJsonConverter());
            settings.Formatting = Formatting.None;
            settings.NullValueHandling = NullValueHandling.Ignore;

            var defaultProps = controller.GetDefaultViewProperties(type);
            return JsonConvert.SerializeObject(defaultProps, settings);
        }

        /// <summary>
        /// Serializes outside the try. A failed lookup leaves view null and the reply is "null",
        /// but a failure inside ViewRecordJsonConverter is not caught.
        /// </summary>
        public String GetViewProperties(string viewPath)
        {
            ViewRecord view = null;
            try
            {
                view = controller.GetViewProperties(viewPath);
                
                
            } catch (Exception e)
            {
                logger.LogError(new DOCError("GetViewProperties failed with exception: " + e.Message, DOCError.ErrorSeverity.Fatal), "GetViewProperties");
            }

            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.Converters.Clear();
            settings.Converters.Add(new ViewRecordJsonConverter());
            settings.Formatting = Formatting.None;
            settings.NullValueHandling = NullValueHandling.Ignore;

            string json = JsonConvert.SerializeObject(view, settings);
            return json;
        }

        /// <summary>
        /// Parses with ViewRecordJsonConverter, the converter GetViewProperties writes with. Parse
        /// failures here are Fatal, and any failure leaves exactly one error in the returned array.
        /// </summary>
        public String ValidateViewProperties(string dictionaryOfViewProps)
        {
            IList<DOCError> fieldErrors = new List<DOCError>();

            try
            {
                var settings = new JsonSerializerSettings();
                settings.Converters.Clear();
                settings.Converters.Add(new ViewRecordJsonConverter());
                
                var viewProps = JsonConvert.DeserializeObject<ViewRecord>(dictionaryOfViewProps, settings);
                fieldErrors = controller.ValidateViewProperties(viewProps);
            } catch (JsonReaderException exc)
            {
                var derror = new DOCError("Unable to Validate View properties. Failed with JSON exception: " + exc.Message, DOCError.ErrorSeverity.Fatal);
                logger.LogError(derror, "ValidateViewProperties");
                fieldErrors.Add(derror);
            }
            catch (Exception e)
            {
                var derror = new DOCError("ValidateViewProperties failed with exception: " + e.Message, DOCError.ErrorSeverity.Fatal);
                logger.LogError(derror, "ValidateViewProperties");
                fieldErrors.Add(derror);
            }
            return JsonConvert.SerializeObject(fieldErrors);
        }

        /// <summary>
        /// path names the view to update, and the reply is the controller's view path as bare text.
        /// Both catches return "" and differ only in the logged message.
        /// </summary>
        public String SetViewProperties(string path, string dictionaryOfViewProps)
        {
            var viewPath = "";
            try
            {
                JsonSerializerSettings settings = new JsonSerializerSettings();
                settings.Converters.Clear();
                settings.Converters.Add(new ViewRecordJsonConverter());

                var viewProps = JsonConvert.DeserializeObject<ViewRecord>(dictionaryOfViewProps, settings);
                viewPath = controller.SetViewProperties(path, viewProps);
            } catch (JsonReaderException exc)
            {
                logger.LogError(new DOCError("Unable to set view properties. Failed with JSON exception: " + exc.Message, DOCError.ErrorSeverity.Fatal), "SetViewProperties");
            }
            catch (Exception e)
            {
                logger.LogError(new DOCError("SetViewProperties failed with exception: " + e.Message, DOCError.ErrorSeverity.Fatal), "SetViewProperties");
            }
            return viewPath;
        }

        /// <summary>
        /// Replies with an array of ToolchainStatus objects, or "[]" on failure.
        /// </summary>
        public string GetRunningViews()
        {
            IList<ToolchainStatus> viewNames = new List<ToolchainStatus>();
            try
            {
                viewNames = controller.GetRunningViews();
            } catch (Exception e)
            {
                logger.LogError(new DOCError("GetRunningViews failed with exception: " + e.Message, DOCError.ErrorSeverity.Fatal), "GetRunningViews");
            }

            var json = JsonConvert.SerializeObject(viewNames);
            return json;
        }

        /// <summary>
        /// The reply is the controller's DOCError for the given view path, or a Fatal one when it
        /// throws. A null result serializes as "null".
        /// </summary>
        public string AbortView(string viewPath)
        {
            DOCError dError = null;
            try
            {
                dError = controller.AbortView(viewPath);
            } catch (Exception e)
            {
                dError = new DOCError("AbortView failed with exception: " + e.Message, DOCError.ErrorSeverity.Fatal);
                logger.LogError(dError, "AbortView");
            }
            return JsonConvert.SerializeObject(dError);

        }

        /// <summary>
        /// streamingMode is forwarded as raw text, so any meaning it has is decided in the
        /// controller.
        /// </summary>
        public string RunView(String viewPath, String streamingMode)
        {
            DOCError error;
            try
            {
                error = controller.RunView(viewPath, streamingMode);
            }
            catch (Exception e)
            {
                error = new DOCError("RunView failed with exception: " + e.Message, DOCError.ErrorSeverity.Fatal);
                logger.LogError(error, "RunView");
            }
            return JsonConvert.SerializeObject(error);
        }

        #endregion
        #region Calibrations
        #region Cell Constants
        /// <summary>
        /// Replies "[]" on failure.
        /// </summary>
        public String GetListOfCells()
        {
            IList<string> paths = new List<string>();
            try
            {
                paths = controller.GetListOfCells();
            } catch (Exception e)
            {
                var error = new DOCError("GetListOfCells failed with exception: " + e.Message, DOCError.ErrorSeverity.Fatal);
                logger.LogError(error, "GetListOfCells");
            }
            
            return JsonConvert.SerializeObject(paths);
        }

        /// <summary>
        /// Nothing is caught here, and null properties are left out of the defaults.
        /// </summary>
        public String GetDefaultCalcCellConstParams()
        {
            var calcParams = controller.GetDefaultCalcCellConstParams();
            return JsonConvert.SerializeObject(calcParams, Formatting.None, new JsonSerializerSettings{NullValueHandling =  NullValueHandling.Ignore});
        }

        /// <summary>
        /// A single catch means JSON parse errors and validator failures both become one Fatal
        /// error in the array. There is no Conditional case in this method.
        /// </summary>
        public String ValidateCalcCellConstParams(string dictionaryOfCellConstParmas)
        {
            IList<DOCError> fieldErrors = new List<DOCError>();
            try
            {
                var cellConstParms = JsonConvert.DeserializeObject<CellConstGenParams>(dictionaryOfCellConstParmas);
                fieldErrors = controller.ValidateCalcCellConstParams(cellConstParms);
            }
            catch (Exception e)
            {
                var derror = new DOCError("ValidateCalcCellConstParams failed with exception: " + e.Message, DOCError.ErrorSeverity.Fatal);
                fieldErrors.Add(derror);
                logger.LogError(derror, "ValidateCalcCellConstParams");
            }

            return JsonConvert.SerializeObject(fieldErrors);
            
        }

        /// <summary>
        /// The controller call and the serialization of its result share the try, so a failure
        /// reply is a serialized Fatal DOCError, never the empty string.
        /// </summary>
        public String CalcCellConstParams(string dictionaryOfCellConstParmas)
        {
            var json = "";
            try
            {
                var cellConstParms = JsonConvert.DeserializeObject<CellConstGenParams>(dictionaryOfCellConstParmas);
                var error = controller.CalcCellConstParams(cellConstParms);
                json = JsonConvert.SerializeObject(error);
            } catch (Exception e)
            {
                var derror = new DOCError("CalcCellConstParams failed with exception: " + e.Message, DOCError.ErrorSeverity.Fatal);
                logger.LogError(derror, "CalcCellConstParams");
                json = JsonConvert.SerializeObject(derror);
            }

            return json;


        }

        /// <summary>
        /// On failure dict is still the fresh empty dictionary, so the reply holds one entry,
        /// {"failure":{...}}, with the Fatal error under the key "failure". On success the keys are
        /// whatever the controller returns.
        /// </summary>
        public String GetCalcCellConstResults()
        {
            IDictionary<String, Object> dict = new Dictionary<String, Object>();
            try
            {
                dict = controller.GetCalcCellConstResults();
            } catch (Exception e)
            {
                var derror = new DOCError("ValidateCalcCellConstParams failed with exception: " + e.Message, DOCError.ErrorSeverity.Fatal);
                dict["failure"] = derror;
                logger.LogError(derror, "GetCalcCellConstResults");
            }
            return JsonConvert.SerializeObject(dict);
        }
        #endregion

        /// <summary>
        /// The region list arrives as a JSON array of strings. On any failure the reply is a
        /// DOCError object instead of a list, so clients must tell an array from an object.
        /// </summary>
        public String GetListOfCellCalibrations(string listOfRegionPaths)
        {
            var json = "";
            try
            {
                var regions = JsonConvert.DeserializeObject<List<string>>(listOfRegionPaths);
                var paths = controller.GetListOfCellCalibrations(regions);
                json = JsonConvert.SerializeObject(paths);
            } catch (Exception e)
            {
                var derror = new DOCError("GetListOfCellCalibrations failed with exception: " + e.Message, DOCError.ErrorSeverity.Fatal);
                logger.LogError(derror, "GetListOfCellCalibrations");
                json = JsonConvert.SerializeObject(derror);
            }

            return json;
        }

        public string GetCellCalibration(string cellCalibrationPath)
        {
            // Starts null so that a failed lookup replies "null".
            CellCalibration cCalib = null;
            try
            {
                cCalib = controller.GetCellCalibration(cellCalibrationPath);
            } catch (Exception e)
            {
                logger.LogError(new DOCError("GetCellCalibration failed with exception: " + e.Message, DOCError.ErrorSeverity.Fatal), "GetCellCalibration");
            }

            return JsonConvert.SerializeObject(cCalib, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
        }

        /// <summary>
        /// Bare path text, and "" on failure.
        /// </summary>
        public String GetCurrentCellCalibrationPath()
        {
            var path = "";
            try
            {
                path = controller.GetCurrentCellCalibrationPath();
            } catch (Exception e)
            {
                logger.LogError(new DOCError("GetCellCalibrationPath failed with exception: " + e.Message, DOCError.ErrorSeverity.Fatal), "GetCurrentCellCalibrationPath");
            }
            return path;
        }

        /// <summary>
        /// JsonReaderException is caught first, with its own message. Both branches reply with a
        /// Fatal DOCError.
        /// </summary>
        public String SetCellCalibration(string dictionaryOfCellCalibrationParams)
        {
            DOCError error;
            try
            {
                var cCalibParams = JsonConvert.DeserializeObject<CellCalibration>(dictionaryOfCellCalibrationParams);
                error = controller.SetCellCalibration(cCalibParams);

            }
            catch (JsonReaderException exc)
            {
                error = new DOCError("Failed to parse Json string: " + exc.Message, DOCError.ErrorSeverity.Fatal);
                logger.LogError(error, "SetCellCalibration");
            }
            catch (Exception e)
            {
                error = new DOCError("SetCellCalibration failed with exception: " + e.Message, DOCError.ErrorSeverity.Fatal);
                logger.LogError(error, "SetCellCalibration");
            }
            return JsonConvert.SerializeObject(error);
        }
        #region Probe Constants
        /// <summary>
        /// Replies "[]" on failure.
        /// </summary>
        public String GetListOfProbes()
        {
            IList<string> paths = new List<string>();
            try
            {
                paths = controller.GetListOfProbes();
            } catch (Exception e)
            {
                logger.LogError(new DOCError("GetListOfProbes failed with exception: " + e.Message, DOCError.ErrorSeverity.Fatal), "GetListOfProbes");
            }
           
            return JsonConvert.SerializeObject(paths);
        }

        /// <summary>
        /// Takes the same input as GetListOfCellCalibrations, but its failure reply is "", not a
        /// DOCError object.
        /// </summary>
        public String GetListOfProbeCalibrations(string listOfRegionPaths)
        {
            var json = "";
            try
            {
                var regions = JsonConvert.DeserializeObject<List<string>>(listOfRegionPaths);
                var paths = controller.GetListOfProbeCalibrations(regions);
                json = JsonConvert.SerializeObject(paths);
            } catch (JsonReaderException exc)
            {
                logger.LogError(new DOCError("Failed to parse Json string: " + exc.Message, DOCError.ErrorSeverity.Fatal), "GetListOfProbeCalibrations");
            }
            catch (Exception e)
            {
                logger.LogError(new DOCError("GetListOfProbeCalibrations failed with exception: " + e.Message, DOCError.ErrorSeverity.Fatal), "GetListOfProbeCalibrations");
            }


            return json;
        }

        public string GetProbeCalibration(string probeCalibrationPath)
        {
            // Starts null so that a failed lookup replies "null".
            ProbeCalibration pCalib = null;
            try
            {
                pCalib = controller.GetProbeCalibration(probeCalibrationPath);
            } catch (Exception e)
            {
                logger.LogError(new DOCError("GetProbeCalibration failed with exception: " + e.Message, DOCError.ErrorSeverity.Fatal), "GetProbeCalibration");
            }
            return JsonConvert.SerializeObject(pCalib, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
        }

        /// <summary>
        /// Bare path text, and "" on failure.
        /// </summary>
        public String GetCurrentProbeCalibrationPath()
        {
            var path = "";
            try
            {
                path = controller.GetCurrentProbeCalibrationPath();
            } catch (Exception e)
            {
                logger.LogError(new DOCError("GetCurrentProbeCalibrationPath failed with exception: " + e.Message, DOCError.ErrorSeverity.Fatal), "GetCurrentProbeCalibrationPath");
            }
            return path;
        }

        /// <summary>
        /// A single catch, so parse and controller failures both give one Fatal DOCError.
        /// </summary>
        public String SetProbeCalibration(string dictionaryOfProbeCalibrationParams)
        {
            DOCError error;
            try
            {
                var pCalibParams = JsonConvert.DeserializeObject<ProbeCalibration>(dictionaryOfProbeCalibrationParams);
                error = controller.SetProbeCalibration(pCalibParams);
             
            }
            catch (Exception e)
            {
                error = new DOCError("Unable to set probe calibration. Failed with exception " + e.Message, DOCError.ErrorSeverity.Fatal);
                logger.LogError(error, "SetProbeCalibration");
            }
            return JsonConvert.SerializeObject(error);
        }
        #endregion

        
        #endregion
        #region Test
        /// <summary>
        /// Returns from inside the try. Only JsonReaderException is caught, and it gets a
        /// serialized DOCError in reply. Any other exception from the controller or the serializer
        /// reaches the caller unlogged.
        /// </summary>
        public String GetListOfReferenceTables()
        {
            try
            {
                return JsonConvert.SerializeObject(controller.GetListOfReferenceTables());
            } catch (JsonReaderException exc)
            {
                var derror = new DOCError("GetListOfReferenceTables failed with exception: " + exc.Message, DOCError.ErrorSeverity.Fatal);
                logger.LogError(derror, "GetListOfReferenceTables");
                return JsonConvert.SerializeObject(derror);
            }

        }

        public string GetReferenceTable(string referencePath)
        {
            // Starts null so that a failed lookup replies "null", with null properties omitted on
            // success.
            Reference reference = null;
            try
            {
                reference = controller.GetReferenceTable(referencePath);
            } catch (Exception e)
            {
                logger.LogError(new DOCError("Unable to set probe calibration. Failed with exception " + e.Message, DOCError.ErrorSeverity.Fatal), "GetReferenceTable");
            }
            return JsonConvert.SerializeObject(reference, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
        }

        #endregion

        #region Miscellaneous Methods
        /// <summary>
        /// maxAgeInSecs is forwarded unchanged. The reply is "null" when the controller throws or
        /// returns no record.
        /// </summary>
        public String GetLastStatusRecord(double maxAgeInSecs)
        {
            DilData datum = null;
            try
            {
                datum = controller.GetLastStatusRecord(maxAgeInSecs);
            } catch (Exception e)
            {
                logger.LogError(new DOCError("Unable to get status record. Failed with exception " + e.Message, DOCError.ErrorSeverity.Fatal), "GetLastStatusRecord");
            }
            return JsonConvert.SerializeObject(datum, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
        }

        /// <summary>
        /// On failure the reply is a DOCError object instead of the status, so clients tell the two
        /// apart by their shape.
        /// </summary>
        public String GetChamberStatus()
        {
            string json = "";
            try
            {
                var chamberStatus = controller.GetChamberStatus();
                json = JsonConvert.SerializeObject(chamberStatus);
            } catch (Exception e)
            {
                var derror = new DOCError("GetChamberStatus failed with exception " + e.Message, DOCError.ErrorSeverity.Fatal);
                logger.LogError(derror, "GetChamberStatus");
                json = JsonConvert.SerializeObject(derror);

            }
            return json;
        }

        /// <summary>
        /// The reply is the controller's DOCError, or a Fatal one built from the exception.
        /// </summary>
        public String CloseChamber()
        {
            DOCError error;
            try
            {
                error = controller.CloseChamber();

            } catch (Exception e)
            {
                error = new DOCError("Unable to set CloseChamber. Failed with exception " + e.Message, DOCError.ErrorSeverity.Fatal);
                logger.LogError(error, "CloseChamber");
            }
            return JsonConvert.SerializeObject(error);
        }

        /// <summary>
        /// Same reply rules as CloseChamber.
        /// </summary>
        public String OpenChamber()
        {
            DOCError error;
            try
            {
                error = controller.OpenChamber();

            } catch (Exception e)
            {
                error = new DOCError("Unable to set OpenChamber. Failed with exception " + e.Message, DOCError.ErrorSeverity.Fatal);
                logger.LogError(error, "OpenChamber");
            }
            return JsonConvert.SerializeObject(error);
        }

        /// <summary>
        /// Same reply rules as CloseChamber.
        /// </summary>
        public String GoToRoomTemperature()
        {
            DOCError error;
            try
            {
                error = controller.GoToRoomTemperature();
            } catch (Exception e)
            {
                error = new DOCError("Unable to set go to room temperature. Failed with exception " + e.Message, DOCError.ErrorSeverity.Fatal);
                logger.LogError(error, "GoToRoomTemperature");
            }
            return JsonConvert.SerializeObject(error);
        }

        /// <summary>
        /// Serializes whatever the test returns. On failure the reply is a DOCError object instead.
        /// </summary>
        public String RunCellAndProbeTest()
        {
            string json = "";
            try
            {
                var chamberStatus = controller.RunCellAndProbeTest();
                json = JsonConvert.SerializeObject(chamberStatus);
            } catch (Exception e)
            {
                var derror = new DOCError("RunCellAndProbeTest failed with exception " + e.Message, DOCError.ErrorSeverity.Fatal);
                logger.LogError(derror, "RunCellAndProbeTest");
                json = JsonConvert.SerializeObject(derror);
            }

            return json;
        }



        public String GetTemperatureSmoothingTypes()
        {
            // Does not catch failures from the controller or the serializer.
            return JsonConvert.SerializeObject(controller.GetTemperatureSmoothingTypes());
        }

        /// <summary>
        /// CanShutdown is not wrapped in a try, so its exceptions reach the caller. A non-null
        /// result is sent back and nothing here exits the application.
        /// </summary>
        public String Shutdown()
        {
            var error = controller.CanShutdown();

            // Application.Exit asks the message loops to end and then returns, so the method still
            // serializes the null result and replies "null".
            if (error == null) Application.Exit();

            return JsonConvert.SerializeObject(error);
        }


        /// <summary>
        /// Lets a client write its own message through this logger. The entry is always Fatal with
        /// "LogError" as the source, and nothing is returned to the caller.
        /// </summary>
        public void LogError(String errorMessage)
        {
            logger.LogError(new DOCError(errorMessage, DOCError.ErrorSeverity.Fatal), "LogError");
        }


        #endregion
    }
}
