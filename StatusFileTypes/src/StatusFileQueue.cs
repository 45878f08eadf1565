/*
 * Holds the queued jobs of a status file and derives one display item per job from them. The
 * constructor turns each element of the base list into a StatusFileJob. PopulateQueue must then be
 * called with the general, extracted and current-job sections to build the StatusFileQueueItem
 * array that ValidateTypedData, ToString and the XML writers use. For each slot, PopulateQueue
 * copies the job fields, compares the machine's tips and materials with the job's, checks the
 * spool stock against the cumulative usage of the jobs ahead, and projects a completion time by
 * chaining estimated build times. GetPackStringWithInstanceCount condenses a job's pack list for
 * display.
 */
using System;
using System.IO;
using System.Text;

namespace StatusFileTypes
{
    public class StatusFileQueue : StatusFileListObject
    {
        /// <summary>
        /// One parsed job per element of the base list; stays null when the body has no elements.
        /// </summary>
        StatusFileJob[] _queueJobs;
        /// <summary>
        /// Built only by PopulateQueue, and null until that runs.
        /// </summary>
        StatusFileQueueItem[] _queueItems;

        public StatusFileQueue(string objBody) : base(objBody)
        {
            // If a job fails to parse, completed stays false and the finally block disposes the
            // partly built queue before the exception propagates.
            bool completed = false;
            try
            {
                // With zero elements, _queueJobs stays null and QueueLength reports 0.
                int n = _sElementArray.Length;
                if (n > 0)
                {
                    _queueJobs = new StatusFileJob[n];
                    for (int i = 0; i < n; ++i)
                    {
                        _queueJobs[i] = new StatusFileJob(_sElementArray[i]);
                    }
                }
                completed = true;
            }
            finally
            {
                if (!completed)
                {
                    Dispose();
                }
            }
        }

        /// <summary>
        /// Prints the parsed jobs, then a marker line, then the derived items; either part is empty
        /// when its array is null.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("machineStatus(queue)");

            if (_queueJobs != null)
            {
                foreach (StatusFileJob j in _queueJobs)
                {
                    sb.AppendLine(j.ToString());
                }
            }
            sb.AppendLine("XML QueueItems");
            if (_queueItems != null)
            {
                foreach (StatusFileQueueItem q in _queueItems)
                {
                    sb.AppendLine(q.ToString());
                }
            }
            return sb.ToString();
        }

        override public void ValidateTypedData(string DisplayUnits)
        {
            // Either array may be null: the jobs when the queue is empty, the items when
            // PopulateQueue has not run.
            if (_queueJobs != null)
            {
                for (int i = 0; i < _queueJobs.Length; ++i)
                {
                    _queueJobs[i].ValidateTypedData(DisplayUnits);
                }
            }

            if( _queueItems!=null)
            {
                for (int i = 0; i < _queueItems.Length; ++i)
                {
                    _queueItems[i].ValidateTypedData(DisplayUnits);
                }
            }

        }
        //---------------------------------------------------------------------
        // Write the schema of the XMLContent(string sElement, StreamWriter wr)
        // method. This will be called by the external code to build the
        // entire schema.
        //
        override public void WriteXmlSchema(StreamWriter iostream)
        {
            // PopulateQueue gives every item the same keys in the same order, so the first item's
            // schema stands for the whole list; when there are no items, a fresh item set up by
            // InitKeys supplies the schema instead.
            if( _queueItems!=null && _queueItems.Length>0)
            {
                _queueItems[0].WriteXmlSchema(iostream);
            }
            else
            {
                StatusFileQueueItem item = new StatusFileQueueItem();
                item.InitKeys();
                item.WriteXmlSchema(iostream);
            }

        }

        //---------------------------------------------------------------------
        // Write the content of the FileObject to the stream, that will get
        // used to write the XMLfile.
        //
        override public void WriteXmlContent(string sElement, StreamWriter iostream)
        {
            // Wraps the items in an sElement element and names each child sElement plus Item, so
            // queue gives queueItem. PopulateQueue must have run first, because the loop reads
            // _queueItems.Length directly.
            string qItemElement = sElement + "Item";
            iostream.WriteLine(string.Format("<{0}>", sElement));
            for (int i = 0; i < _queueItems.Length; i++)
            {
                _queueItems[i].WriteXmlContent(qItemElement,iostream);
            }
            iostream.WriteLine(string.Format("</{0}>", sElement));
        }


        //---------------------------------------------------------------------
        //  After first creating each queueItem,
        //  fill the queueItem structures
        //
        public StsFileStatus PopulateQueue(StatusFileGeneral generalObj, StatusFileExtracted extractedObj, StatusFileJob currentjobObj)
        {
            int                 iSlot;
            StatusFileJob[]     jobArray;
            StatusFileQueueItem item = null;
            StatusFileJob        job = null;
            StringBuilder       sbWarnings;
            string              warningStr;
            Int32               startTimePreviousJob;
            int                 indexAdjust = 0;
            string              modelerType;
            string				modelMatlName;
            string				supportMatlName;
            string				jobSupportMatlName;
            string				compModelerType;
            bool                containsSupport;
            string              modelTip;
            string              supportTip;
            string              jobModelTip;
            string              jobSupportTip;

            double              CAl_newModelMatlTotalPartUsage;
            double              CAl_newSupportTotalPartUsage;
            double              CAl_modelMatlRemainingPart;
            double              CAl_supportMatlRemainingPart;
            double              rowRemainingMaterial;
            double              newRowMaterialTotal;
            int                 compModelerTypeLeng;

            // Any exception in the try is logged and turned into ParsingError; items filled before
            // the failure stay in _queueItems.
            StsFileStatus fileStatus = StsFileStatus.Success;


            try
            {
                modelerType = generalObj.ValueByName("modelerType");

                // With queueIndexAdjust equal to "1", the current job takes slot 0 and the queued
                // jobs shift up by one, so 3 queued jobs give 4 slots; any other value keeps just
                // the queued jobs.
                if (extractedObj.ValueByName("queueIndexAdjust").Equals("1"))
                {
                    indexAdjust = 1;
                    jobArray = new StatusFileJob[QueueLength + 1];
                    jobArray[0] = currentjobObj;
                }
                else
                {
                    jobArray = new StatusFileJob[QueueLength];
                }
                // Copies every queued job; indexAdjust offsets the target so that slot 0 stays
                // free for the current job.
                for (int i = 0; i < QueueLength; ++i)
                {
                    jobArray[i + indexAdjust] = _queueJobs[i];
                }

                //--------------------------------------------------
                //   Fill the XML Item structures with the 
                //   common items first
                //
                _queueItems = new StatusFileQueueItem[jobArray.Length];
                // Every item gets the same keys in the same order. The second loop always
                // overwrites completetime and the two remaining amounts, but writes warning only
                // when there is text for it.
                for (iSlot = 0; iSlot < jobArray.Length; ++iSlot)
                {
                    _queueItems[iSlot] = new StatusFileQueueItem();
                    _queueItems[iSlot].AddKey("jobName", jobArray[iSlot].ValueByName("jobName"));
                    _queueItems[iSlot].AddKey("jobid", jobArray[iSlot].ValueByName("jobid"));
                    _queueItems[iSlot].AddKey("warning", "");
                    _queueItems[iSlot].AddKey("owner", jobArray[iSlot].ValueByName("owner"));
                    _queueItems[iSlot].AddKey("submitTime", jobArray[iSlot].ValueByName("submitTime"));
                    _queueItems[iSlot].AddKey("estimatedBuildTime", jobArray[iSlot].ValueByName("estimatedBuildTime"));
                    _queueItems[iSlot].AddKey("completetime", "0");
                    _queueItems[iSlot].AddKey("partTip", jobArray[iSlot].ValueByName("partTip"));
                    _queueItems[iSlot].AddKey("supportTip", jobArray[iSlot].ValueByName("supportTip"));
                    _queueItems[iSlot].AddKey("partMatlName", jobArray[iSlot].ValueByName("partMatlName"));
                    _queueItems[iSlot].AddKey("supportMatlName", jobArray[iSlot].ValueByName("supportMatlName"));
                    _queueItems[iSlot].AddKey("partTotalMatl", jobArray[iSlot].ValueByName("partTotalMatl"));
                    _queueItems[iSlot].AddKey("supportTotalMatl", jobArray[iSlot].ValueByName("supportTotalMatl"));
                    _queueItems[iSlot].AddKey("remainingPart", "0.0");
                    _queueItems[iSlot].AddKey("remainingSupport", "0.0");

                    string tempPack = jobArray[iSlot].ValueByName("pack");
                    // The pack list is stored condensed, so runs of repeated entries appear as
                    // entry*count.
                    _queueItems[iSlot].AddKey("pack", GetPackStringWithInstanceCount(tempPack));
                }

                //---------------------------------------------------
                //  Next compute the value for warning.
                //  Get the tips from the generalObj and the
                //  material names from the extractedObj.
                //
                modelTip = generalObj.ValueByName("partTip");
                // The machine-side tips come from the general section and the loaded material
                // names from the extracted section; the job-side values are read per item inside
                // the loop.
                supportTip = generalObj.ValueByName("supportTip");

                modelMatlName = extractedObj.ValueByName("modelMaterialName");
                supportMatlName = extractedObj.ValueByName("supportMaterialName");

                CAl_newModelMatlTotalPartUsage = 0;
                CAl_newSupportTotalPartUsage = 0;
                // The spool amounts are the starting stock. Each job's need is checked against
                // them together with the two usage counters, which start at zero and carry the
                // totals of earlier slots.
                CAl_modelMatlRemainingPart = extractedObj.DoubleValueByName("modelMatlRemainingSpool");
                CAl_supportMatlRemainingPart = extractedObj.DoubleValueByName("supportMatlRemainingSpool");
                startTimePreviousJob = 0;
                // serverTime is the current time used by the completion-time projection below.
                Int32 timeNow = generalObj.IntValueByName("serverTime");


                // convert this to a proper material type
                compModelerType = modelMatlName;
                // Maps the loaded model material name to the canonical name that each job's
                // material is compared with. Prefixes are tested in order, so PCABS-FR is tried
                // before the shorter PCABS. P401 and P501 are mapped only when modelerType is
                // exactly quantum; any other name passes through unchanged.
                if (modelMatlName.StartsWith("M30"))
                {
                    compModelerType = "ABS-M30";
                }
                else if(modelMatlName.StartsWith("PCABS-FR"))
                {
                    compModelerType = "PCABS-FR";
                }
                else if(modelMatlName.StartsWith("PCABS"))
	            {
                    compModelerType = "PC-ABS";
                }
                else if (modelMatlName.StartsWith("ULT_"))
                {
                    compModelerType = "ULT9085";
                }
                else if ((modelMatlName.StartsWith("ASA")))
                {
                    compModelerType = "ASA";
                }
                else if(modelerType.Equals("quantum"))
	            {
                    if (modelMatlName.StartsWith("P401"))
                    {
                        compModelerType = "P400";
                    }
                    else if (modelMatlName.StartsWith("P501"))
                    {
                        compModelerType = "P500";
                    }
                }

                item = null;
                job = null;
                // Second pass over the same slots; material usage and start time carry over from
                // one slot to the next, so slot order decides every result.
                for (iSlot = 0; iSlot < _queueItems.Length; ++iSlot)
                {
                    item = _queueItems[iSlot];

                    sbWarnings = new System.Text.StringBuilder();

                    // Read the job by the same index as the queue item.
                    job = jobArray[iSlot];

                    jobModelTip = item.ValueByName("partTip");
                    jobSupportTip = item.ValueByName("supportTip");

                    //  Get the material names of the job, never from generalObj
                    //
                    modelMatlName = item.ValueByName("partMatlName");
                    jobSupportMatlName = item.ValueByName("supportMatlName");

                    // A nonzero isModelerDClassChar together with a PLA model material marks the
                    // job as having no support, which suppresses every support warning below.
                    if (isModelerDClassChar(modelerType) !=0 && modelMatlName.StartsWith("PLA"))
                    {
                        containsSupport = false;
                    }
                    else
                    {
                        containsSupport = true;
                    }

                    //-------------------------------------
                    //  Cross-check the tips and materials of the
                    //  machine against those of the job.
                    //
                    if (isModelerPClassChar(modelerType) == 0 || isModelerDClassChar(modelerType) != 0)
                    {
                        // These cross-checks run when isModelerPClassChar returns zero or
                        // isModelerDClassChar returns nonzero. A tip passes when the machine's tip
                        // string starts with the job's, so an empty job tip always matches.
                        if (!modelTip.StartsWith(jobModelTip))
                        {
                            sbWarnings.AppendLine("Cannot start job: Model tip mismatch.");
                        }
                        if (!supportTip.StartsWith(jobSupportTip) && containsSupport == true)
                        {
                            sbWarnings.AppendLine("Cannot start job: Support tip mismatch.");
                        }

                        //  Only compare as many characters as both
                        //  material names hold.
                        //
                        compModelerTypeLeng = Math.Min(compModelerType.Length, modelMatlName.Length);
                        // The canonical name is cut to the shorter length and compared with the
                        // job's model material: against ABS-M30, a job material ABS matches, but
                        // ABS-M30X does not, because the cut leaves ABS-M30.
                        if (!modelMatlName.Equals(compModelerType.Substring(0, compModelerTypeLeng)))
                        {
                            sbWarnings.AppendLine("Cannot start job: Model material type mismatch.");
                        }

						// Here the direction is reversed: the machine's support name is cut to the
						// shorter length and compared with the job's, so a machine name ABC-1 and
						// a job name ABC match.
						compModelerTypeLeng = Math.Min(supportMatlName.Length, jobSupportMatlName.Length);
						if (!jobSupportMatlName.Equals(supportMatlName.Substring(0, compModelerTypeLeng)))
                        {
							if (containsSupport==true )
                            {
							   sbWarnings.AppendLine("Cannot start job: Support material type mismatch.");
                            }
						}
					}

					//  Having cross-checked everything, check for:
					//  Cannot start job: Model material not ready.
					//  Cannot start job: Support material not ready.
					//
					if (CAl_modelMatlRemainingPart <=0 )
                    {
					    sbWarnings.AppendLine("Cannot start job: Model material not ready.");
				    }

				    // Both readiness checks use the spool totals rather than the running
				    // remainders, so they give the same result for every slot.
				    if (CAl_supportMatlRemainingPart <= 0 && containsSupport==true )
                    {
					    sbWarnings.AppendLine("Cannot start job: Support material not ready.");
				    }

					//-------------------------------------
					//  Do the material estimation check to see
					//  if there is enough build material
					//
                    rowRemainingMaterial = System.Math.Max(item.DoubleValueByName("partTotalMatl") - job.DoubleValueByName("partConsumed"), 0);

                    // Each row's need is the job's total minus what it has already consumed,
                    // floored at zero: a partTotalMatl of 50 with partConsumed 20 needs 30.
                    // newRowMaterialTotal is the support counterpart of rowRemainingMaterial.
                    newRowMaterialTotal = System.Math.Max(item.DoubleValueByName("supportTotalMatl") - job.DoubleValueByName("supportConsumed"), 0);

                    if(sbWarnings.Length == 0)
					{
                        // The depletion check runs only when no earlier warning was raised for
                        // this slot. It adds this row's need to what earlier slots have already
                        // claimed: spool 100, earlier usage 80 and this row 30 make 110 > 100,
                        // which raises the warning.
                        if (rowRemainingMaterial + CAl_newModelMatlTotalPartUsage > CAl_modelMatlRemainingPart)
						{
							sbWarnings.AppendLine("Job cannot complete: Model material will be depleted before completion of job.");
						}

                        if(newRowMaterialTotal + CAl_newSupportTotalPartUsage > CAl_supportMatlRemainingPart && containsSupport == true)
						{
							sbWarnings.AppendLine("Job cannot complete: Support material will be depleted before completion of job.");
						}
					}

					//--------------------------------
					//  Evaluate the results of above warnings and
					//  prefix them with a two digit code.
					//
					warningStr = null;
					// The warning gets a code prefix: slot 0 holding the current job gets
					// 02:Active plus its warnings, or 01:Active without any, and other slots with
					// warnings get 03. A queued slot without warnings keeps the empty warning from
					// the first pass.
					if (sbWarnings.Length > 0)
                    {
                        if (iSlot == 0 && extractedObj.ValueByName("queueIndexAdjust").Equals("1"))
						{
							warningStr = string.Format("02:Active\n{0}", sbWarnings.ToString());
                        }
                        else
						{
                            warningStr = "03:" + sbWarnings.ToString();
                        }
                        // strip off leading and trailing
                        // white space.
                        warningStr = warningStr.Trim();
					}
					else
					{
					    if( iSlot == 0 && extractedObj.ValueByName("queueIndexAdjust").Equals("1"))
					    {
					    	warningStr = "01:Active";
					    }
				    }

				    if (warningStr != null && warningStr.Length > 0) 
				    { 
				    	item.SetKey("warning", warningStr);
				    }

				    //---------------------------------------------------
				    //  The active job has an empty jobid on P class machines.
				    //
					if( iSlot==0 && extractedObj.ValueByName("queueIndexAdjust").Equals("1") && isModelerPClassChar(modelerType) != 0)
					{
					    item.SetKey("jobid", string.Empty);
					}

					//------------------------------------
					// Material Remaining after this job, taking the usage of
					// the jobs before it into account.
					//
					double remainingPart = System.Math.Max(CAl_modelMatlRemainingPart - CAl_newModelMatlTotalPartUsage - rowRemainingMaterial,0);
					// Stock left after this job subtracts earlier usage and this row, floored at
					// zero, and then the usage accumulates for the next slot. With spool 100,
					// earlier usage 80 and this row 30, remainingPart is 0 and usage becomes 110.
					CAl_newModelMatlTotalPartUsage = rowRemainingMaterial + CAl_newModelMatlTotalPartUsage;
				    // Invariant culture keeps the decimal separator a dot whatever the machine's
				    // locale is.
				    item.SetKey("remainingPart", remainingPart.ToString(System.Globalization.CultureInfo.InvariantCulture));

					// Support follows the same arithmetic even when containsSupport is false.
					double remainingSupport = System.Math.Max(CAl_supportMatlRemainingPart - CAl_newSupportTotalPartUsage - newRowMaterialTotal,0);
					CAl_newSupportTotalPartUsage = newRowMaterialTotal + CAl_newSupportTotalPartUsage;
					item.SetKey("remainingSupport", remainingSupport.ToString(System.Globalization.CultureInfo.InvariantCulture));

					//---------------------------------------------------
					//  Finally calc the complete time.
					//
					int estimatedPartTime = item.IntValueByName("estimatedBuildTime");
					// startTimePreviousJob is an offset from startTimeRaw. A value of 0 marks the
					// first slot; after that the value is at least 1, so only the first slot takes
					// this branch.
					Int32 activeJobStartTime = extractedObj.IntValueByName("startTimeRaw");
					if( startTimePreviousJob == 0 )
					{
						Int32 timeRemaining = extractedObj.IntValueByName("timeRemaining");
						if (timeRemaining > 0)
						{
							// With time remaining, slot 0 completes at serverTime plus
							// timeRemaining once startTimeRaw is added back below; without it,
							// slot 0 completes at serverTime, and the clamp to at least 1 applies
							// in both cases.
							startTimePreviousJob = timeRemaining - activeJobStartTime + timeNow;
						}
						else
						{
							startTimePreviousJob = timeNow - activeJobStartTime;
						}
						if (startTimePreviousJob < 1)
						{
							startTimePreviousJob = 1;
						}
					}
					else
					{
						// Later slots add their own estimatedBuildTime; slot 0's estimate is never
						// used.
						startTimePreviousJob += estimatedPartTime;
					}
					// Example: startTimeRaw 1000, serverTime 1600 and timeRemaining 400 give an
					// offset of 1000, so slot 0 completes at 2000; a slot 1 estimate of 300 then
					// gives 2300.
					int completeTime = activeJobStartTime + startTimePreviousJob;
					item.SetKey("completetime", completeTime.ToString(System.Globalization.CultureInfo.InvariantCulture));
				}	// for each queue item
			}
			catch (System.Exception ex)
			{
				System.Diagnostics.Debug.WriteLine(string.Format("MSNEW: Exception in StatusFileQueue.PopulateQueue: [{0}]", ex.ToString()));
				// Failures are reported through the return value, not thrown.
				fileStatus = StsFileStatus.ParsingError;
			}
			return    fileStatus;
		}

        public int QueueLength
        {
            get 
            { 
                // Counts only the queued jobs; the current job that PopulateQueue may add in slot
                // 0 is not included.
                int len = 0;
                if (_queueJobs != null)
                {
                    len = _queueJobs.Length;
                }
                return    len; 
            }
        }
        public StatusFileJob PendingJob()
        {
            // Returns the first queued job, or null when the queue is empty; the current job is
            // never returned here.
            if (_queueJobs != null && _queueJobs.Length>0)
            {
                return _queueJobs[0];
            }
            return null;


        }

        /**
         * the pack variable is in the form:--
         * 0001, 0002, 0002, 0002, 0003
         * this must be compressed to
         * 0001, 0002, 0003
         * and include the number of instances if greater than one
         * 0001, 0002*3, 0003
         */
        private string GetPackStringWithInstanceCount(string strInput)
        {
            // Trailing commas are removed first, so 0001,0002, and 0001,0002 give the same result;
            // an empty or whitespace-only result is returned unchanged.
            string strRaw = strInput.TrimEnd(new char[] { ',' });
            if (string.IsNullOrWhiteSpace(strRaw))
            {
                return strRaw;
            }

            // A list that already holds * is treated as condensed: a space is put after each comma
            // and the doubled spaces are then collapsed, so 0001,0002*3 becomes 0001, 0002*3.
            if(strRaw.IndexOf("*") >= 0)
            {
	            strRaw = strRaw.Replace(",",", ");
	            return strRaw.Replace("  "," ").Trim();
	        }
            // Entries are trimmed and only adjacent duplicates are merged: 0001, 0002, 0002
            // becomes 0001, 0002*2, while 0001,0002,0001 stays three entries.
            string[] arrRaw = strRaw.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            string lastOne = "";
            StringBuilder sb = new StringBuilder();
            int iInstances = 1;
            for (int i = 0; i < arrRaw.Length; ++i)
            {
                string thisOne = arrRaw[i];
                thisOne = thisOne.Trim();
                if (thisOne != lastOne)
                {
                    if (iInstances > 1)
                    {
                        sb.AppendFormat("*{0}", iInstances);
                    }
                    if (sb.Length > 0)
                    {
                        sb.Append(", ");
                    }
                    sb.AppendFormat("{0}", thisOne );
                    iInstances = 1;
                }
                else
                {
                    ++iInstances;
                }
                lastOne = thisOne;
            }
            // The loop writes a run's count only when a different entry follows, so the count of
            // the final run is added here.
            if (iInstances > 1)
            {
                sb.AppendFormat("*{0}", iInstances);
            }
            return sb.ToString();
        }


        override protected void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                try {
                    // Only the job references are cleared; _queueItems is left as it is.
                    _queueJobs = null;
                }
                finally {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

    } // end class StatusFileQueue
}
