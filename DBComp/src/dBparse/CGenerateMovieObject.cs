/*
 * Serializes a parsed movie-object database to a file. Generate first fills in the movie-object
 * block length and the extension-data start address when they are zero, then checks the total size
 * against a 614400-byte limit and only warns if it is exceeded, then passes write to the inherited
 * output routine as a callback with the file name. write emits the header, the movie-object block,
 * padding words, optional extension data and trailing padding in that order through inherited
 * set_* helpers. The derived values must be set before the size check, because the check reads
 * them.
 */
namespace DBComp.dBparse
{
	using System;
	using MuxBase;
	
	//================================================================
	internal class CGenerateMovieObject : CGenerateBase
	{
		//================================================================
		public CGenerateMovieObject(
			ErrorDelegate pED,
			WarningDelegate pWD)
		: base(pED, pWD)
		{}

		//--------------------------------------------------------------------
		#region Dispose
		public void awe() {

			// Tells the runtime not to run a finalizer for this object.
			System.GC.SuppressFinalize(this);
		}
		#endregion

		//------------------------------------------------------------------------
		#region generator
		private void setOptionalVal(ref CParseMovieObject.DBData pDBData)
		{
			uint lMO = 0, lPPW = 0, lPPW2;

			//----------------
			// length
			//----------------
			if (pDBData.movieObjects.length == 0)
			{
				lMO = 0;
				for (int i = 0; i < pDBData.movieObjects.number_of_mobjs; i++)
				{
					// Counts bits: each navigation command is 96 bits, and each object adds 32
					// bits for its flags word and command count.
					lMO  += (uint)(((CParseMovieObject.MovieObject)pDBData.movieObjects.loop_MovieObject[i]).number_of_navigation_commands * 96 + 32);
				}
				lPPW  = lMO + get_loopPaddingWordSize(pDBData.loop_Padding_word_1) + 80;
				lPPW2 = get_loopPaddingWordSize(pDBData.loop_Padding_word_2);
				// Adds 48 bits for the fields written after the length and converts to bytes; e.g.
				// objects with 3 and 1 commands give lMO = 320 + 128 = 448, so the length is (448
				// + 48) >> 3 = 62.
				pDBData.movieObjects.length = (lMO + 48) >> 3;
			}

			//----------------
			// Extension_data
			//----------------
			if (pDBData.extensionData_start_address == 0 && pDBData.pExtension_data != null)
			{
				// lPPW (bits) is set only when the length was zero on entry, so with a preset length
				// and extension data present this gives only the 40-byte header size.
				pDBData.extensionData_start_address = (lPPW >> 3) + 40;
			}
		}

        /// <summary>
        /// Writes MovieObject.bdmv to pFileName: derived lengths and addresses, size check, then the bytes.
        /// </summary>
        public void Generate(ref CParseMovieObject.DBData pDBData, string pFileName)
        {
            // Must come first so checkDBSize and write see the derived length and address.
            setOptionalVal(ref pDBData);
            if (!checkDBSize(ref pDBData))
            {
                InternalWarning(MuxCommon.MuxStatusCode.MUX_SN_W_DB_MAXIMUM_DATABASE_SIZE, pFileName);
            }
            // A ref parameter cannot be captured by a lambda, so it is copied to a local first.
            CParseMovieObject.DBData data = pDBData;
            output(pFileName, () => write(ref data));
        }

		//================================================================
		private void write(ref CParseMovieObject.DBData	pDBData)
		{
			//================
			set_string(			pDBData.type_indicator,		4);
			set_string(			pDBData.version_number,		4);
			set_integer(		pDBData.extensionData_start_address);
			set_reservedForFutureUse(pDBData.reserved_for_future_use, 28);
			//---------------------------------
			// MovieObjects
			//---------------------------------
			write_MovieObjects(	ref pDBData.movieObjects);
			set_loopPaddingWord(pDBData.loop_Padding_word_1);
			//---------------------------------
			// ExtensionData
			//---------------------------------
			if(pDBData.pExtension_data!=null)
			{
				// The extension data writes itself through this generator, so its bytes land
				// between the two padding loops.
				pDBData.pExtension_data.Generate(this);
			}
			set_loopPaddingWord(pDBData.loop_Padding_word_2);
		}
		//================
		private void write_MovieObjects( ref CParseMovieObject.MovieObjects pMovieObjects)
		{
			set_integer(pMovieObjects.length);
			set_reservedForFutureUse(pMovieObjects.reserved_for_future_use);
			set_integer(pMovieObjects.number_of_mobjs);
			for(int i=0;i< pMovieObjects.loop_MovieObject.Count ;++i)
			{
				CParseMovieObject.MovieObject mo = pMovieObjects.loop_MovieObject[i] as CParseMovieObject.MovieObject;
				// Packs the flags into 16 bits: bit 15 is resume intention, bit 14 menu call mask,
				// bit 13 title search mask, and the low 13 bits are reserved; e.g. only resume set
				// with reserved 0 gives 0x8000.
				set_integer((ushort)((mo.terminalInfo.reserved_for_word_align & 0x1fff)					|
									(mo.terminalInfo.resume_intention_flag?0x01:0x00) << 15					|
									(mo.terminalInfo.menu_call_mask?0x01:0x00)        << 14					|
									(mo.terminalInfo.title_search_mask?0x01:0x00)     << 13)				);
				set_integer(mo.number_of_navigation_commands);
				for(int j=0;j< mo.loop_navigation_command.Count ;++j)
				{
					byte[] navi = mo.loop_navigation_command[j] as byte[];
					// Each navigation command is written as its raw byte array.
					set_byteArray(navi);
				}
			}
		}
		//--------------------------------------------------------------------
		/// <summary>
		/// Check DB file size.
		/// </summary>
		/// <param name="pDBData">DB data.</param>
		/// <returns>If size is *not* bigger than limit, Returns true.</returns>
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		private bool checkDBSize(ref CParseMovieObject.DBData pDBData)
		{
			uint lSize;
			// Adds 44 bytes for the fields outside the counted block length.
			lSize = pDBData.movieObjects.length + 44;
			lSize += (uint)(pDBData.loop_Padding_word_1.Count * 2);
			if(pDBData.extensionData_start_address != 0)
			{
				// The extension data's own length plus 4 bytes is counted only when a start
				// address is set.
				lSize += pDBData.pExtension_data.GetDBData().length + 4;
			}
			// Padding words count 2 bytes each; e.g. length 62 with three leading padding words
			// and nothing else gives 106 + 6 = 112, which passes.
			return (lSize + (uint)(pDBData.loop_Padding_word_2.Count*2) <= 614400);
		}
		#endregion
	}
}
