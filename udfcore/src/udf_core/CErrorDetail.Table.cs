namespace udf_core
{
	// The description table half of CErrorDetail.
	public partial class CErrorDetail
	{
		private void InitDescTable()
		{
			string[] messages =
			{
				"No error.",											// STS_NONE
				"Initialized.",											// STS_INIT_DONE
				"Not initialized.",										// STS_UN_INIT
				"Invalid pointer.",										// STS_INVALID_POINTER
				"The length of the metadata file is invalid.",			// STS_INVALID_METADATA_LENGTH
				"The length of the UID mapping data is invalid.",		// STS_INVALID_UID_MAPPING_DATA_LENGTH
				"The UDF XML is invalid or missing.",					// STS_INVALID_UDF_XML
				"Failed to create the hash file.",						// STS_HASH_CREATE_FAIL
				"Failed to initialize the hash file.",					// STS_HASH_INIT_FAIL
				"Failed to open the file.",								// STS_FILE_OPEN_FAIL
				"Failed to write to the file.",							// STS_FILE_WRITE_FAIL
				"The file is not created.",								// STS_FILE_NOT_CREATE
				"Creating the file was aborted.",						// STS_CREATE_FILE_ABORTED
				"An exception occurred.",								// STS_EXCEPTION
				"An unexpected error occurred.",						// STS_UNKNOWN
			};
			m_DescTable = new ErrorDescription[messages.Length];
			for (int i = 0; i < messages.Length; i++)
			{
				m_DescTable[i].code = (FSBuilderErrorCode)i;
				m_DescTable[i].Message = messages[i];
			}
			m_DescTableCnt = (uint)messages.Length;
		}
	}
}
