/*
 * Holds one row of readings in nullable fields and serializes it as a comma-separated line. The
 * setters are write-only, so values go in through the properties and come out only through
 * OutputRowToString. The status and count setters take a double and keep only its int part. Any
 * field left unset stays null and becomes an empty column, so every row has the same number of
 * columns.
 */
using System.Linq;
using System.Text;

namespace DilSlicer
{
        /// <summary>
        /// A class intended to hold and serialize data for the output file the DilSlicer program generates.
        /// </summary>
	    internal class OutputDataRow
	    {
		    #region data fields
		    private double time;
		    private int? cycle_count;
		    private double? sys_temp;
		    private int? temp_status;
		    private int? chamber_status;
		    private double? chamber_pressure;
		    private int? field_status;
		    private double? th_res;
		    private double? th_res_rate;
		    private double? field;
		    private double? field_rate;
		    private double? cell_imbal;
		    private double? cell_imbal_rate;
		    private double? tap_imbal;
		    private double? coarse_imbal;
		    private double? fine_imbal;
		    private double? loop_imbal;
		    #endregion

		    #region properties
		    public double Time
		    {
			    get { return time; }
			    set { time = value; }
		    }

		    public double? CycleCount
		    {
			    set
			    {
				    if (value == null)
				    {
					    cycle_count = null;
				    }
				    else
				    {
					    // The cast truncates toward zero, so 3.9 is stored as 3 and -2.7 as -2.
					    // The same rule applies to the other status setters.
					    cycle_count = (int) value;
				    }				    
			    }
		    }

		    public double? SysTemp
		    {
			    set { sys_temp = value; }
		    }

		    public double? TempStatus
		    {
			    set
			    {
				    if (value == null)
				    {
					    temp_status = null;
				    }
				    else
				    {
					    temp_status = (int) value;
				    }
			    }
		    }

		    public double? ChamberStatus {
			    set
			    {
				    if (value == null)
				    {
					    chamber_status = null;
				    }
				    else
				    {
					    chamber_status = (int)value;
				    }
			    }
		    }

		    public double? ChamberPressure
		    {
			    set { chamber_pressure = value; }
		    }

		    public double? FieldStatus {
			    set
			    {
				    if (value == null)
				    {
					    field_status = null;
				    }
				    else
				    {
					    field_status = (int)value;
				    }
			    }
		    }

		    public double? ThRes
		    {
			    set { th_res = value; }
		    }

		    public double? ThResRate
		    {
			    set { th_res_rate = value; }
		    }

		    public double? Field
		    {
			    set { field = value; }
		    }

		    public double? FieldRate
		    {
			    set { field_rate = value; }
		    }

		    public double? CellImbal
		    {
			    set { cell_imbal = value; }
		    }

		    public double? CellImbalRate
		    {
			    set { cell_imbal_rate = value; }
		    }

		    public double? TapImbal
		    {
			    set { tap_imbal = value; }
		    }

		    public double? CoarseImbal
		    {
			    set { coarse_imbal = value; }
		    }

		    public double? FineImbal
		    {
			    set { fine_imbal = value; }
		    }

		    public double? LoopImbal
		    {
			    set { loop_imbal = value; }
		    }

		    #endregion

        /// <summary>
        /// Each value is prefixed with a comma. A null value gives a lone comma, which keeps later
        /// columns in place. For example, a sys_temp of 4.2 yields ",4.2" and a null yields ",".
        /// </summary>
        private string Stringify<T>( T value)
	    {
		    if (value != null) {
				return "," + value.ToString();
		    }
		    return ",";
		    
		}

        public string OutputRowToString()
        {
	        var output = new StringBuilder();

            // Time has no leading comma, so it is the first column.
            output.Append(time);
            // Stringify("") yields ",", which puts an empty second column in every row.
            output.Append(Stringify(""));
            // The columns follow this append order, not the order the fields are declared in.
            // Moving any line here shifts every column after it.
            output.Append(Stringify(sys_temp));
            output.Append(Stringify(field));
            output.Append(Stringify(chamber_pressure));
            output.Append(Stringify(temp_status));
            output.Append(Stringify(field_status));
            output.Append(Stringify(chamber_status));
            output.Append(Stringify(cycle_count));
            output.Append(Stringify(th_res));
            output.Append(Stringify(th_res_rate));
            output.Append(Stringify(field_rate));
            output.Append(Stringify(cell_imbal));
            output.Append(Stringify(cell_imbal_rate));
            output.Append(Stringify(tap_imbal));
            output.Append(Stringify(coarse_imbal));
            output.Append(Stringify(fine_imbal));
            output.Append(Stringify(loop_imbal));

            // The row has 18 columns: time plus 17 comma-prefixed entries. No line ending is added
            // here.
            return output.ToString();
            
        }


	    }

}
