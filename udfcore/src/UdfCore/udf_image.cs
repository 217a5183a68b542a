// Typed data set udf_image: tables, table properties and row classes (with udf_image.Designer.cs
// and udf_image_types.cs). Written by tools/gen_udf_image.py; checked in.
namespace UdfCore {
    public partial class udf_image : global::System.Data.DataSet {
        /// <summary>
        /// The data set's tables, one field each. Each field is returned unchanged by the property
        /// of the same name below. None of those properties has a setter, so outside code reaches
        /// every table through the data set and cannot replace one.
        /// </summary>
        private volumeDataTable tablevolume;
        private layer_break_pointDataTable tablelayer_break_point;
        private partitionDataTable tablepartition;
        private identifierDataTable tableidentifier;
        private logical_dir_structDataTable tablelogical_dir_struct;
        private directoryDataTable tabledirectory;
        private file_entryDataTable tablefile_entry;
        private File_attributesDataTable tableFile_attributes;
        private physical_dir_structDataTable tablephysical_dir_struct;
        private fileDataTable tablefile;
        private file_extentDataTable tablefile_extent;
        private unallocated_space_bitmapDataTable tableunallocated_space_bitmap;
        private metadataDataTable tablemetadata;
        private metadata_extentDataTable tablemetadata_extent;
        private metadata_mirrorDataTable tablemetadata_mirror;
        private metadata_mirror_extentDataTable tablemetadata_mirror_extent;
        /// <summary>
        /// FromFolder adds no rows to the named-stream tables, nor to the SSIF tables further down,
        /// and Init and Create still succeed with them empty.
        /// </summary>
        private named_streamsDataTable tablenamed_streams;
        private named_streamDataTable tablenamed_stream;
        private compressed_fileDataTable tablecompressed_file;
        private outputDataTable tableoutput;
        private alloc_logDataTable tablealloc_log;
        private Common_dataDataTable tableCommon_data;
        private UID_mapping_dataDataTable tableUID_mapping_data;
        private UID_mapping_data_extentDataTable tableUID_mapping_data_extent;
        private SSIF_infoDataTable tableSSIF_info;
        private SSIF_fileDataTable tableSSIF_file;
        private Base_fileDataTable tableBase_file;
        private Dependent_fileDataTable tableDependent_file;
        /// <summary>
        /// Relations that join parent tables to child tables. The row classes never read these
        /// fields; they look each relation up by name, such as "directory_file_entry", in
        /// ParentRelations or ChildRelations. FromFolder passes the same names to Relations, so
        /// those name strings must stay in step.
        /// </summary>
        private global::System.Data.DataRelation relationlogical_dir_struct_directory;
        private global::System.Data.DataRelation relationdirectory_file_entry;
        /// <summary>
        /// Each child table carries a hidden int column named like its parent's auto-numbered key,
        /// here file_entry_Id in both file_entry and File_attributes.
        /// </summary>
        private global::System.Data.DataRelation relationfile_entry_File_attributes;
        private global::System.Data.DataRelation relationphysical_dir_struct_file;
        /// <summary>
        /// file_extent has no file_id column, so its rows reach their file only through file's
        /// hidden file_Id_0 key.
        /// </summary>
        private global::System.Data.DataRelation relationfile_file_extent;
        private global::System.Data.DataRelation relationmetadata_metadata_extent;
        /// <summary>
        /// metadata and metadata_mirror each own an extent table of the same shape. FromFolder
        /// fills both pairs through AddMetadata.
        /// </summary>
        private global::System.Data.DataRelation relationmetadata_mirror_metadata_mirror_extent;
        private global::System.Data.DataRelation relationnamed_streams_named_stream;
        private global::System.Data.DataRelation relationUID_mapping_data_UID_mapping_data_extent;
        /// <summary>
        /// SSIF_file is a child of SSIF_info through SSIF_info_Id. It is also a parent twice, of
        /// Base_file and of Dependent_file, which both carry its SSIF_file_Id.
        /// </summary>
        private global::System.Data.DataRelation relationSSIF_info_SSIF_file;
        private global::System.Data.DataRelation relationSSIF_file_Base_file;
        private global::System.Data.DataRelation relationSSIF_file_Dependent_file;

        /// <summary>
        /// Runs InitClass between BeginInit and EndInit, so the tables and relations added during
        /// it are finished together at EndInit. The new instance holds no rows and is ready to
        /// fill, as FromFolder does right after construction.
        /// </summary>
        public udf_image() {
            this.BeginInit();
            this.InitClass();
            this.EndInit();
        }

        /// <summary>
        /// Volume-wide values; FromFolder adds exactly one row. An udf_image with no rows here, in
        /// output, directory and metadata is what Init_BadInterfaceFile writes. Init rejects it
        /// with STS_INIT_FAIL and a message naming those four tables.
        /// </summary>
        public volumeDataTable volume {
            get { return this.tablevolume; }
        }

        /// <summary>
        /// One row giving the LBN where the image is split into two layer files; FromFolder always
        /// adds it, with 0 unless a break is given. With 40, the first layer file is 40 * 2048 +
        /// 0x90000 bytes, and the two files joined equal the whole image.
        /// </summary>
        public layer_break_pointDataTable layer_break_point {
            get { return this.tablelayer_break_point; }
        }

        /// <summary>
        /// Partition start and length in LSNs. FromFolder adds no rows and Create still succeeds,
        /// so this table may stay empty.
        /// </summary>
        public partitionDataTable partition {
            get { return this.tablepartition; }
        }

        /// <summary>
        /// The volume's text identifiers. FromFolder sets four of the seven and leaves
        /// volume_set_identifier, implementation_use and file_set_identifier unset, so those read
        /// as DBNull.
        /// </summary>
        public identifierDataTable identifier {
            get { return this.tableidentifier; }
        }

        /// <summary>
        /// Root of the logical tree, a table with nothing but its hidden key. FromFolder adds a
        /// single row and links every directory row to it.
        /// </summary>
        public logical_dir_structDataTable logical_dir_struct {
            get { return this.tablelogical_dir_struct; }
        }

        /// <summary>
        /// One row per folder, each linked to the logical_dir_struct row. FromFolder sets file_id
        /// to the id of the file_entry that names the folder, or 0 for the root, which has no such
        /// entry.
        /// </summary>
        public directoryDataTable directory {
            get { return this.tabledirectory; }
        }

        /// <summary>
        /// One row per name inside a folder, files and folders alike. is_directory tells them
        /// apart, and the directory row that lists the name is the parent.
        /// </summary>
        public file_entryDataTable file_entry {
            get { return this.tablefile_entry; }
        }

        /// <summary>
        /// Attribute rows that may hang off a file_entry. FromFolder adds none, so
        /// GetFile_attributesRows returns an empty array for its entries.
        /// </summary>
        public File_attributesDataTable File_attributes {
            get { return this.tableFile_attributes; }
        }

        /// <summary>
        /// Root of the physical side. FromFolder adds one row and makes it the parent of every file
        /// row.
        /// </summary>
        public physical_dir_structDataTable physical_dir_struct {
            get { return this.tablephysical_dir_struct; }
        }

        /// <summary>
        /// One row per regular file, holding the file_id it shares with its file_entry and the
        /// source path. The 7z extraction check shows that the bytes at that path are what the
        /// image stores.
        /// </summary>
        public fileDataTable file {
            get { return this.tablefile; }
        }

        /// <summary>
        /// Placement of file data: start LBN, length in bytes and BP. FromFolder gives each file
        /// one extent, so each file maps to one contiguous run of blocks.
        /// </summary>
        public file_extentDataTable file_extent {
            get { return this.tablefile_extent; }
        }

        /// <summary>
        /// LBN and length of an unallocated space bitmap; FromFolder adds no rows.
        /// </summary>
        public unallocated_space_bitmapDataTable unallocated_space_bitmap {
            get { return this.tableunallocated_space_bitmap; }
        }

        /// <summary>
        /// Holds the LBN of the metadata file entry; together with metadata_extent it describes the
        /// metadata area. FromFolder puts the entry at LBN 0 with one 64-block extent at LBN 32,
        /// which is why file data starts at LBN 96.
        /// </summary>
        public metadataDataTable metadata {
            get { return this.tablemetadata; }
        }

        /// <summary>
        /// Extents of the metadata area, with lengths in bytes. FromFolder adds one, 64 blocks or
        /// 131072 bytes long.
        /// </summary>
        public metadata_extentDataTable metadata_extent {
            get { return this.tablemetadata_extent; }
        }

        /// <summary>
        /// The mirror's file entry LBN. FromFolder places the mirror after all file data, at LBN
        /// 245 for MakeFolder's files, with its extent at 277.
        /// </summary>
        public metadata_mirrorDataTable metadata_mirror {
            get { return this.tablemetadata_mirror; }
        }

        /// <summary>
        /// Mirror extents, with the same columns as metadata_extent. FromFolder gives the mirror
        /// extent the same 131072-byte length as the main one.
        /// </summary>
        public metadata_mirror_extentDataTable metadata_mirror_extent {
            get { return this.tablemetadata_mirror_extent; }
        }

        /// <summary>
        /// Parent rows for named_stream; the table has only a hidden key and no data column.
        /// </summary>
        public named_streamsDataTable named_streams {
            get { return this.tablenamed_streams; }
        }

        /// <summary>
        /// Each row carries a file_id, a file name, a source path and its own LBN and
        /// extent_length, so one row places one stream without a separate extent table.
        /// </summary>
        public named_streamDataTable named_stream {
            get { return this.tablenamed_stream; }
        }

        /// <summary>
        /// Rows of LSNss, LSNse and original_file_name, with no key and no relation, so each row
        /// stands alone.
        /// </summary>
        public compressed_fileDataTable compressed_file {
            get { return this.tablecompressed_file; }
        }

        /// <summary>
        /// Where Create writes: Filename_Image for the whole image, Filename_Image0 and
        /// Filename_Image1 for the two layer files, and a digest name for each. FromFolder leaves
        /// the two layer digest names empty. The whole-image digest file receives the raw SHA-1
        /// bytes of the image.
        /// </summary>
        public outputDataTable output {
            get { return this.tableoutput; }
        }

        /// <summary>
        /// Three uint lengths, for the logical volume, the metadata file and the unallocated space
        /// bitmap. FromFolder adds no rows.
        /// </summary>
        public alloc_logDataTable alloc_log {
            get { return this.tablealloc_log; }
        }

        /// <summary>
        /// A single DateTime column. FromFolder adds no rows here and sets the time on volume
        /// instead.
        /// </summary>
        public Common_dataDataTable Common_data {
            get { return this.tableCommon_data; }
        }

        /// <summary>
        /// Parent rows for UID_mapping_data_extent, holding only a hidden key.
        /// </summary>
        public UID_mapping_dataDataTable UID_mapping_data {
            get { return this.tableUID_mapping_data; }
        }

        /// <summary>
        /// LBN and length of each extent, linked to its UID_mapping_data row through the hidden
        /// UID_mapping_data_Id.
        /// </summary>
        public UID_mapping_data_extentDataTable UID_mapping_data_extent {
            get { return this.tableUID_mapping_data_extent; }
        }

        /// <summary>
        /// Top of the SSIF tables, holding only a hidden key that SSIF_file rows point to.
        /// </summary>
        public SSIF_infoDataTable SSIF_info {
            get { return this.tableSSIF_info; }
        }

        /// <summary>
        /// Rows keyed by file_id, each under one SSIF_info row and parent to Base_file and
        /// Dependent_file rows.
        /// </summary>
        public SSIF_fileDataTable SSIF_file {
            get { return this.tableSSIF_file; }
        }

        /// <summary>
        /// file_id values grouped under an SSIF_file row through SSIF_file_Id.
        /// </summary>
        public Base_fileDataTable Base_file {
            get { return this.tableBase_file; }
        }

        /// <summary>
        /// Same columns as Base_file, in a separate table with its own relation to SSIF_file.
        /// </summary>
        public Dependent_fileDataTable Dependent_file {
            get { return this.tableDependent_file; }
        }

        public partial class volumeDataTable : global::System.Data.DataTable {
            /// <summary>
            /// Column fields, set by InitClass when the table is built and rebound by name in
            /// InitVars. The typed properties of volumeRow read and write values through them.
            /// </summary>
            private global::System.Data.DataColumn columnlast_LSN;
            private global::System.Data.DataColumn columnaccess_type;
            private global::System.Data.DataColumn columnduplicate_metadata_flag;
            private global::System.Data.DataColumn columnrecording_date_time;

            /// <summary>
            /// "volume" is the key for Tables["volume"] and the element name WriteXml gives each
            /// row. Init reads that XML back, so renaming the table changes what Init sees.
            /// </summary>
            public volumeDataTable() {
                this.TableName = "volume";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            /// <summary>
            /// Column objects for code that indexes rows by DataColumn rather than by name; they
            /// are the same objects held in Columns.
            /// </summary>
            public global::System.Data.DataColumn last_LSNColumn {
                get { return this.columnlast_LSN; }
            }

            public global::System.Data.DataColumn access_typeColumn {
                get { return this.columnaccess_type; }
            }

            public global::System.Data.DataColumn duplicate_metadata_flagColumn {
                get { return this.columnduplicate_metadata_flag; }
            }

            public global::System.Data.DataColumn recording_date_timeColumn {
                get { return this.columnrecording_date_time; }
            }

            /// <summary>
            /// Equals Rows.Count. A row made by NewRow is detached and not counted until Rows.Add,
            /// which FromFolder calls right after filling each row.
            /// </summary>
            public int Count {
                get { return this.Rows.Count; }
            }

            /// <summary>
            /// Casts the stored row to volumeRow. index must lie between 0 and Count - 1, or Rows
            /// throws IndexOutOfRangeException; FromFolder's data has only index 0 here.
            /// </summary>
            public volumeRow this[int index] {
                get { return ((volumeRow)(this.Rows[index])); }
            }

            /// <summary>
            /// Looks up each column by name in base.Columns. A name missing from Columns gives
            /// null, which leaves that field null for the typed properties.
            /// </summary>
            internal void InitVars() {
                this.columnlast_LSN = base.Columns["last_LSN"];
                this.columnaccess_type = base.Columns["access_type"];
                this.columnduplicate_metadata_flag = base.Columns["duplicate_metadata_flag"];
                this.columnrecording_date_time = base.Columns["recording_date_time"];
            }

            /// <summary>
            /// Adds the four columns in this order, which is also their order in Columns.
            /// MappingType.Element writes each value as a child element of the row's XML, and the
            /// null expression makes each a stored value rather than a computed one.
            /// </summary>
            private void InitClass() {
                this.columnlast_LSN = new global::System.Data.DataColumn("last_LSN", typeof(uint), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnlast_LSN);
                this.columnaccess_type = new global::System.Data.DataColumn("access_type", typeof(uint), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnaccess_type);
                this.columnduplicate_metadata_flag = new global::System.Data.DataColumn("duplicate_metadata_flag", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnduplicate_metadata_flag);
                // recording_date_time is the one column here with a null test on the row class;
                // FromFolder sets a fixed value.
                this.columnrecording_date_time = new global::System.Data.DataColumn("recording_date_time", typeof(System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnrecording_date_time);
            }

            /// <summary>
            /// Makes NewRow return a volumeRow. This is what lets FromFolder cast
            /// udf.volume.NewRow() to volumeRow.
            /// </summary>
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new volumeRow(builder);
            }

            /// <summary>
            /// Gives the row type for arrays the table builds, such as the result of GetChildRows,
            /// so the typed array casts in the row classes succeed.
            /// </summary>
            protected override global::System.Type GetRowType() {
                return typeof(volumeRow);
            }
        }

        /// <summary>
        /// A typed view of one volume row; each property reads or writes the column object cached
        /// in the owning table.
        /// </summary>
        public class volumeRow : global::System.Data.DataRow {
            /// <summary>
            /// The owning table, cast once here so each property can reach its column field
            /// directly.
            /// </summary>
            private volumeDataTable tablevolume;

            /// <summary>
            /// Internal, so outside code gets rows only from NewRow, which goes through
            /// NewRowFromBuilder.
            /// </summary>
            internal volumeRow(global::System.Data.DataRowBuilder rb) : base(rb) {
                this.tablevolume = ((volumeDataTable)(this.Table));
            }

            /// <summary>
            /// The cast unboxes a uint. A row whose last_LSN was never set holds DBNull, and the
            /// getter throws InvalidCastException. FromFolder sets 288 + lbn + 287, which for
            /// MakeFolder's files, with lbn at 341, is 916.
            /// </summary>
            public uint last_LSN {
                get { return ((uint)(this[this.tablevolume.last_LSNColumn])); }
                set { this[this.tablevolume.last_LSNColumn] = value; }
            }

            /// <summary>
            /// There is no null test for this column, so reading it unset throws like last_LSN.
            /// FromFolder sets 1.
            /// </summary>
            public uint access_type {
                get { return ((uint)(this[this.tablevolume.access_typeColumn])); }
                set { this[this.tablevolume.access_typeColumn] = value; }
            }

            /// <summary>
            /// FromFolder sets true and also fills the metadata_mirror tables for the same data
            /// set.
            /// </summary>
            public bool duplicate_metadata_flag {
                get { return ((bool)(this[this.tablevolume.duplicate_metadata_flagColumn])); }
                set { this[this.tablevolume.duplicate_metadata_flagColumn] = value; }
            }

            /// <summary>
            /// Reading this unset throws InvalidCastException; call Isrecording_date_timeNull first
            /// when the value may be missing.
            /// </summary>
            public System.DateTime recording_date_time {
                get { return ((System.DateTime)(this[this.tablevolume.recording_date_timeColumn])); }
                set { this[this.tablevolume.recording_date_timeColumn] = value; }
            }

            /// <summary>
            /// Returns true while the row holds DBNull for the date, so the getter above can be
            /// guarded.
            /// </summary>
            public bool Isrecording_date_timeNull() {
                return this.IsNull(this.tablevolume.recording_date_timeColumn);
            }
        }

        public partial class layer_break_pointDataTable : global::System.Data.DataTable {
            /// <summary>
            /// The table's only column; it has no key, so its rows join nothing.
            /// </summary>
            private global::System.Data.DataColumn columnLBN;

            /// <summary>
            /// "layer_break_point" is also this table's element name when WriteXml writes each row.
            /// </summary>
            public layer_break_pointDataTable() {
                this.TableName = "layer_break_point";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            public global::System.Data.DataColumn LBNColumn {
                get { return this.columnLBN; }
            }

            public int Count {
                get { return this.Rows.Count; }
            }

            public layer_break_pointRow this[int index] {
                get { return ((layer_break_pointRow)(this.Rows[index])); }
            }

            internal void InitVars() {
                this.columnLBN = base.Columns["LBN"];
            }

            /// <summary>
            /// One uint Element column; its value travels as a child element of each row in the
            /// XML.
            /// </summary>
            private void InitClass() {
                this.columnLBN = new global::System.Data.DataColumn("LBN", typeof(uint), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLBN);
            }

            /// <summary>
            /// Makes NewRow return a layer_break_pointRow, the cast FromFolder relies on before
            /// setting LBN.
            /// </summary>
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new layer_break_pointRow(builder);
            }

            protected override global::System.Type GetRowType() {
                return typeof(layer_break_pointRow);
            }
        }

        /// <summary>
        /// A typed view of one break-point row.
        /// </summary>
        public class layer_break_pointRow : global::System.Data.DataRow {
            private layer_break_pointDataTable tablelayer_break_point;

            internal layer_break_pointRow(global::System.Data.DataRowBuilder rb) : base(rb) {
                this.tablelayer_break_point = ((layer_break_pointDataTable)(this.Table));
            }

            /// <summary>
            /// Throws InvalidCastException if read while unset. FromFolder sets 0 by default, or 40
            /// in the layer-break test, where the first layer file comes out at 671744 bytes.
            /// </summary>
            public uint LBN {
                get { return ((uint)(this[this.tablelayer_break_point.LBNColumn])); }
                set { this[this.tablelayer_break_point.LBNColumn] = value; }
            }
        }

        public partial class partitionDataTable : global::System.Data.DataTable {
            /// <summary>
            /// Start and length of a partition, both uint, with no key and no relation.
            /// </summary>
            private global::System.Data.DataColumn columnstarting_LSN;
            private global::System.Data.DataColumn columnlength;

            public partitionDataTable() {
                this.TableName = "partition";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            public global::System.Data.DataColumn starting_LSNColumn {
                get { return this.columnstarting_LSN; }
            }

            public global::System.Data.DataColumn lengthColumn {
                get { return this.columnlength; }
            }

            public int Count {
                get { return this.Rows.Count; }
            }

            public partitionRow this[int index] {
                get { return ((partitionRow)(this.Rows[index])); }
            }

            internal void InitVars() {
                this.columnstarting_LSN = base.Columns["starting_LSN"];
                this.columnlength = base.Columns["length"];
            }

            /// <summary>
            /// Two uint Element columns and no constraint, so any number of partition rows,
            /// including none, fit the table.
            /// </summary>
            private void InitClass() {
                this.columnstarting_LSN = new global::System.Data.DataColumn("starting_LSN", typeof(uint), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnstarting_LSN);
                this.columnlength = new global::System.Data.DataColumn("length", typeof(uint), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnlength);
            }

            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new partitionRow(builder);
            }

            protected override global::System.Type GetRowType() {
                return typeof(partitionRow);
            }
        }

        /// <summary>
        /// A typed view of one partition row, with no null tests for its columns.
        /// </summary>
        public class partitionRow : global::System.Data.DataRow {
            private partitionDataTable tablepartition;

            internal partitionRow(global::System.Data.DataRowBuilder rb) : base(rb) {
                this.tablepartition = ((partitionDataTable)(this.Table));
            }

            /// <summary>
            /// Throws InvalidCastException when read unset, as there is no Isstarting_LSNNull.
            /// </summary>
            public uint starting_LSN {
                get { return ((uint)(this[this.tablepartition.starting_LSNColumn])); }
                set { this[this.tablepartition.starting_LSNColumn] = value; }
            }

            /// <summary>
            /// Like starting_LSN: uint, with no null test.
            /// </summary>
            public uint length {
                get { return ((uint)(this[this.tablepartition.lengthColumn])); }
                set { this[this.tablepartition.lengthColumn] = value; }
            }
        }

        public partial class identifierDataTable : global::System.Data.DataTable {
            /// <summary>
            /// Seven string columns, every one with its own null test on the row class.
            /// </summary>
            private global::System.Data.DataColumn columnvolume_identifier;
            private global::System.Data.DataColumn columnvolume_set_identifier;
            private global::System.Data.DataColumn columnapplication_identifier;
            private global::System.Data.DataColumn columnimplementation_identifier;
            private global::System.Data.DataColumn columnimplementation_use;
            private global::System.Data.DataColumn columnlogical_volume_identifier;
            private global::System.Data.DataColumn columnfile_set_identifier;

            /// <summary>
            /// "identifier" is the table key and the XML element name for each row.
            /// </summary>
            public identifierDataTable() {
                this.TableName = "identifier";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            public global::System.Data.DataColumn volume_identifierColumn {
                get { return this.columnvolume_identifier; }
            }

            public global::System.Data.DataColumn volume_set_identifierColumn {
                get { return this.columnvolume_set_identifier; }
            }

            public global::System.Data.DataColumn application_identifierColumn {
                get { return this.columnapplication_identifier; }
            }

            public global::System.Data.DataColumn implementation_identifierColumn {
                get { return this.columnimplementation_identifier; }
            }

            public global::System.Data.DataColumn implementation_useColumn {
                get { return this.columnimplementation_use; }
            }

            public global::System.Data.DataColumn logical_volume_identifierColumn {
                get { return this.columnlogical_volume_identifier; }
            }

            public global::System.Data.DataColumn file_set_identifierColumn {
                get { return this.columnfile_set_identifier; }
            }

            public int Count {
                get { return this.Rows.Count; }
            }

            public identifierRow this[int index] {
                get { return ((identifierRow)(this.Rows[index])); }
            }

            internal void InitVars() {
                this.columnvolume_identifier = base.Columns["volume_identifier"];
                this.columnvolume_set_identifier = base.Columns["volume_set_identifier"];
                this.columnapplication_identifier = base.Columns["application_identifier"];
                this.columnimplementation_identifier = base.Columns["implementation_identifier"];
                this.columnimplementation_use = base.Columns["implementation_use"];
                this.columnlogical_volume_identifier = base.Columns["logical_volume_identifier"];
                this.columnfile_set_identifier = base.Columns["file_set_identifier"];
            }

            /// <summary>
            /// Seven string Element columns with no constraints. DataColumn allows DBNull by
            /// default, so any of them may be left unset.
            /// </summary>
            private void InitClass() {
                this.columnvolume_identifier = new global::System.Data.DataColumn("volume_identifier", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnvolume_identifier);
                this.columnvolume_set_identifier = new global::System.Data.DataColumn("volume_set_identifier", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnvolume_set_identifier);
                this.columnapplication_identifier = new global::System.Data.DataColumn("application_identifier", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnapplication_identifier);
                this.columnimplementation_identifier = new global::System.Data.DataColumn("implementation_identifier", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnimplementation_identifier);
                this.columnimplementation_use = new global::System.Data.DataColumn("implementation_use", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnimplementation_use);
                this.columnlogical_volume_identifier = new global::System.Data.DataColumn("logical_volume_identifier", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnlogical_volume_identifier);
                this.columnfile_set_identifier = new global::System.Data.DataColumn("file_set_identifier", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnfile_set_identifier);
            }

            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new identifierRow(builder);
            }

            protected override global::System.Type GetRowType() {
                return typeof(identifierRow);
            }
        }

        /// <summary>
        /// A typed view of one identifier row, pairing each string property with an Is...Null test.
        /// </summary>
        public class identifierRow : global::System.Data.DataRow {
            private identifierDataTable tableidentifier;

            internal identifierRow(global::System.Data.DataRowBuilder rb) : base(rb) {
                this.tableidentifier = ((identifierDataTable)(this.Table));
            }

            /// <summary>
            /// A string cast of DBNull throws InvalidCastException, so an unset value must be
            /// checked first. FromFolder sets "TESTDISC" here.
            /// </summary>
            public string volume_identifier {
                get { return ((string)(this[this.tableidentifier.volume_identifierColumn])); }
                set { this[this.tableidentifier.volume_identifierColumn] = value; }
            }

            /// <summary>
            /// True when volume_identifier holds DBNull.
            /// </summary>
            public bool Isvolume_identifierNull() {
                return this.IsNull(this.tableidentifier.volume_identifierColumn);
            }

            /// <summary>
            /// FromFolder never sets this, so Isvolume_set_identifierNull returns true for its row
            /// and this getter would throw.
            /// </summary>
            public string volume_set_identifier {
                get { return ((string)(this[this.tableidentifier.volume_set_identifierColumn])); }
                set { this[this.tableidentifier.volume_set_identifierColumn] = value; }
            }

            public bool Isvolume_set_identifierNull() {
                return this.IsNull(this.tableidentifier.volume_set_identifierColumn);
            }

            /// <summary>
            /// FromFolder sets "*udfcore" here and in implementation_identifier.
            /// </summary>
            public string application_identifier {
                get { return ((string)(this[this.tableidentifier.application_identifierColumn])); }
                set { this[this.tableidentifier.application_identifierColumn] = value; }
            }

            public bool Isapplication_identifierNull() {
                return this.IsNull(this.tableidentifier.application_identifierColumn);
            }

            /// <summary>
            /// Set by FromFolder, so reading it is safe on its data without the null test.
            /// </summary>
            public string implementation_identifier {
                get { return ((string)(this[this.tableidentifier.implementation_identifierColumn])); }
                set { this[this.tableidentifier.implementation_identifierColumn] = value; }
            }

            public bool Isimplementation_identifierNull() {
                return this.IsNull(this.tableidentifier.implementation_identifierColumn);
            }

            /// <summary>
            /// Left unset by FromFolder; guard it with Isimplementation_useNull.
            /// </summary>
            public string implementation_use {
                get { return ((string)(this[this.tableidentifier.implementation_useColumn])); }
                set { this[this.tableidentifier.implementation_useColumn] = value; }
            }

            public bool Isimplementation_useNull() {
                return this.IsNull(this.tableidentifier.implementation_useColumn);
            }

            /// <summary>
            /// FromFolder sets "TESTDISC", the same text as volume_identifier.
            /// </summary>
            public string logical_volume_identifier {
                get { return ((string)(this[this.tableidentifier.logical_volume_identifierColumn])); }
                set { this[this.tableidentifier.logical_volume_identifierColumn] = value; }
            }

            public bool Islogical_volume_identifierNull() {
                return this.IsNull(this.tableidentifier.logical_volume_identifierColumn);
            }

            /// <summary>
            /// Left unset by FromFolder, so Isfile_set_identifierNull returns true on its row.
            /// </summary>
            public string file_set_identifier {
                get { return ((string)(this[this.tableidentifier.file_set_identifierColumn])); }
                set { this[this.tableidentifier.file_set_identifierColumn] = value; }
            }

            public bool Isfile_set_identifierNull() {
                return this.IsNull(this.tableidentifier.file_set_identifierColumn);
            }
        }

        public partial class logical_dir_structDataTable : global::System.Data.DataTable {
            /// <summary>
            /// The table's only column, its auto-numbered key.
            /// </summary>
            private global::System.Data.DataColumn columnlogical_dir_struct_Id;

            public logical_dir_structDataTable() {
                this.TableName = "logical_dir_struct";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            public global::System.Data.DataColumn logical_dir_struct_IdColumn {
                get { return this.columnlogical_dir_struct_Id; }
            }

            public int Count {
                get { return this.Rows.Count; }
            }

            public logical_dir_structRow this[int index] {
                get { return ((logical_dir_structRow)(this.Rows[index])); }
            }

            internal void InitVars() {
                this.columnlogical_dir_struct_Id = base.Columns["logical_dir_struct_Id"];
            }

            /// <summary>
            /// The true argument makes this constraint the primary key. AutoIncrement counts from
            /// seed 0 in steps of 1, so FromFolder's single row gets key 0 without any code setting
            /// it. AllowDBNull false and Unique restate what a primary key already requires.
            /// </summary>
            private void InitClass() {
                this.columnlogical_dir_struct_Id = new global::System.Data.DataColumn("logical_dir_struct_Id", typeof(int), null, global::System.Data.MappingType.Hidden);
                base.Columns.Add(this.columnlogical_dir_struct_Id);
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] { this.columnlogical_dir_struct_Id }, true));
                this.columnlogical_dir_struct_Id.AutoIncrement = true;
                this.columnlogical_dir_struct_Id.AllowDBNull = false;
                this.columnlogical_dir_struct_Id.Unique = true;
            }

            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new logical_dir_structRow(builder);
            }

            protected override global::System.Type GetRowType() {
                return typeof(logical_dir_structRow);
            }
        }

        /// <summary>
        /// A typed view of the logical root row; it has no data property, only its child accessor.
        /// </summary>
        public class logical_dir_structRow : global::System.Data.DataRow {
            private logical_dir_structDataTable tablelogical_dir_struct;

            internal logical_dir_structRow(global::System.Data.DataRowBuilder rb) : base(rb) {
                this.tablelogical_dir_struct = ((logical_dir_structDataTable)(this.Table));
            }

            /// <summary>
            /// Returns an empty array when no "logical_dir_struct_directory" relation is among
            /// ChildRelations, and this row's children otherwise. On FromFolder's data the one row
            /// returns three directory rows: root, BDMV and STREAM.
            /// </summary>
            public directoryRow[] GetdirectoryRows() {
                if ((this.Table.ChildRelations["logical_dir_struct_directory"] == null)) {
                    return new directoryRow[0];
                }
                return ((directoryRow[])(this.GetChildRows(this.Table.ChildRelations["logical_dir_struct_directory"])));
            }
        }

        public partial class directoryDataTable : global::System.Data.DataTable {
            /// <summary>
            /// file_id is the visible value; the other two are hidden keys, this table's own and
            /// its parent's.
            /// </summary>
            private global::System.Data.DataColumn columnfile_id;
            private global::System.Data.DataColumn columndirectory_Id;
            private global::System.Data.DataColumn columnlogical_dir_struct_Id;

            public directoryDataTable() {
                this.TableName = "directory";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            public global::System.Data.DataColumn file_idColumn {
                get { return this.columnfile_id; }
            }

            public global::System.Data.DataColumn directory_IdColumn {
                get { return this.columndirectory_Id; }
            }

            public global::System.Data.DataColumn logical_dir_struct_IdColumn {
                get { return this.columnlogical_dir_struct_Id; }
            }

            public int Count {
                get { return this.Rows.Count; }
            }

            public directoryRow this[int index] {
                get { return ((directoryRow)(this.Rows[index])); }
            }

            internal void InitVars() {
                this.columnfile_id = base.Columns["file_id"];
                this.columndirectory_Id = base.Columns["directory_Id"];
                this.columnlogical_dir_struct_Id = base.Columns["logical_dir_struct_Id"];
            }

            /// <summary>
            /// directory_Id is the primary key, auto-numbered from 0: FromFolder's root gets 0,
            /// BDMV 1 and STREAM 2. logical_dir_struct_Id has no constraint and allows DBNull. It
            /// gets its value when SetParentRow links the row to a logical_dir_struct row.
            /// </summary>
            private void InitClass() {
                this.columnfile_id = new global::System.Data.DataColumn("file_id", typeof(uint), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnfile_id);
                this.columndirectory_Id = new global::System.Data.DataColumn("directory_Id", typeof(int), null, global::System.Data.MappingType.Hidden);
                base.Columns.Add(this.columndirectory_Id);
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] { this.columndirectory_Id }, true));
                this.columndirectory_Id.AutoIncrement = true;
                this.columndirectory_Id.AllowDBNull = false;
                this.columndirectory_Id.Unique = true;
                // Nullable and unconstrained here, so a directory row can be created and filled
                // before its parent link is set.
                this.columnlogical_dir_struct_Id = new global::System.Data.DataColumn("logical_dir_struct_Id", typeof(int), null, global::System.Data.MappingType.Hidden);
                base.Columns.Add(this.columnlogical_dir_struct_Id);
            }

            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new directoryRow(builder);
            }

            protected override global::System.Type GetRowType() {
                return typeof(directoryRow);
            }
        }

        /// <summary>
        /// A typed view of one folder row, with links up to the logical root and down to its
        /// entries.
        /// </summary>
        public class directoryRow : global::System.Data.DataRow {
            private directoryDataTable tabledirectory;

            internal directoryRow(global::System.Data.DataRowBuilder rb) : base(rb) {
                this.tabledirectory = ((directoryDataTable)(this.Table));
            }

            /// <summary>
            /// No null test. FromFolder sets 0 for the root, 1 for BDMV and 3 for STREAM, the ids
            /// of the entries that name them.
            /// </summary>
            public uint file_id {
                get { return ((uint)(this[this.tabledirectory.file_idColumn])); }
                set { this[this.tabledirectory.file_idColumn] = value; }
            }

            /// <summary>
            /// Empty array when the "directory_file_entry" relation is absent. For MakeFolder's
            /// root row this gives two entries, BDMV and readme.txt; BDMV gives STREAM and
            /// index.bdmv; STREAM gives 00001.m2ts.
            /// </summary>
            public file_entryRow[] Getfile_entryRows() {
                if ((this.Table.ChildRelations["directory_file_entry"] == null)) {
                    return new file_entryRow[0];
                }
                return ((file_entryRow[])(this.GetChildRows(this.Table.ChildRelations["directory_file_entry"])));
            }

            /// <summary>
            /// The getter returns the parent through "logical_dir_struct_directory". The setter
            /// copies the parent's key into this row's logical_dir_struct_Id, which FromFolder does
            /// by calling SetParentRow with the relation itself.
            /// </summary>
            public logical_dir_structRow logical_dir_structRow {
                get { return ((logical_dir_structRow)(this.GetParentRow(this.Table.ParentRelations["logical_dir_struct_directory"]))); }
                set { this.SetParentRow(value, this.Table.ParentRelations["logical_dir_struct_directory"]); }
            }
        }

        public partial class file_entryDataTable : global::System.Data.DataTable {
            /// <summary>
            /// Visible columns first, then the hidden own key and the hidden parent key.
            /// </summary>
            private global::System.Data.DataColumn columnfile_id;
            private global::System.Data.DataColumn columnname;
            private global::System.Data.DataColumn columnis_directory;
            private global::System.Data.DataColumn columnCreation_date_time;
            private global::System.Data.DataColumn columnModification_date_time;
            private global::System.Data.DataColumn columnAccess_date_time;
            private global::System.Data.DataColumn columnfile_entry_Id;
            private global::System.Data.DataColumn columndirectory_Id;

            public file_entryDataTable() {
                this.TableName = "file_entry";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            public global::System.Data.DataColumn file_idColumn {
                get { return this.columnfile_id; }
            }

            public global::System.Data.DataColumn nameColumn {
                get { return this.columnname; }
            }

            public global::System.Data.DataColumn is_directoryColumn {
                get { return this.columnis_directory; }
            }

            public global::System.Data.DataColumn Creation_date_timeColumn {
                get { return this.columnCreation_date_time; }
            }

            public global::System.Data.DataColumn Modification_date_timeColumn {
                get { return this.columnModification_date_time; }
            }

            public global::System.Data.DataColumn Access_date_timeColumn {
                get { return this.columnAccess_date_time; }
            }

            public global::System.Data.DataColumn file_entry_IdColumn {
                get { return this.columnfile_entry_Id; }
            }

            public global::System.Data.DataColumn directory_IdColumn {
                get { return this.columndirectory_Id; }
            }

            public int Count {
                get { return this.Rows.Count; }
            }

            public file_entryRow this[int index] {
                get { return ((file_entryRow)(this.Rows[index])); }
            }

            internal void InitVars() {
                this.columnfile_id = base.Columns["file_id"];
                this.columnname = base.Columns["name"];
                this.columnis_directory = base.Columns["is_directory"];
                this.columnCreation_date_time = base.Columns["Creation_date_time"];
                this.columnModification_date_time = base.Columns["Modification_date_time"];
                this.columnAccess_date_time = base.Columns["Access_date_time"];
                this.columnfile_entry_Id = base.Columns["file_entry_Id"];
                this.columndirectory_Id = base.Columns["directory_Id"];
            }

            /// <summary>
            /// The three date columns allow DBNull and each has a null test. file_entry_Id is the
            /// primary key, and directory_Id is an unconstrained hidden link to the parent folder.
            /// </summary>
            private void InitClass() {
                this.columnfile_id = new global::System.Data.DataColumn("file_id", typeof(uint), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnfile_id);
                this.columnname = new global::System.Data.DataColumn("name", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnname);
                this.columnis_directory = new global::System.Data.DataColumn("is_directory", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnis_directory);
                this.columnCreation_date_time = new global::System.Data.DataColumn("Creation_date_time", typeof(System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCreation_date_time);
                this.columnModification_date_time = new global::System.Data.DataColumn("Modification_date_time", typeof(System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnModification_date_time);
                this.columnAccess_date_time = new global::System.Data.DataColumn("Access_date_time", typeof(System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnAccess_date_time);
                // Auto-numbered from 0. FromFolder's five entries get 0 to 4, one below their
                // file_id values 1 to 5, so the two numbers must not be mixed up.
                this.columnfile_entry_Id = new global::System.Data.DataColumn("file_entry_Id", typeof(int), null, global::System.Data.MappingType.Hidden);
                base.Columns.Add(this.columnfile_entry_Id);
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] { this.columnfile_entry_Id }, true));
                this.columnfile_entry_Id.AutoIncrement = true;
                this.columnfile_entry_Id.AllowDBNull = false;
                this.columnfile_entry_Id.Unique = true;
                this.columndirectory_Id = new global::System.Data.DataColumn("directory_Id", typeof(int), null, global::System.Data.MappingType.Hidden);
                base.Columns.Add(this.columndirectory_Id);
            }

            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new file_entryRow(builder);
            }

            protected override global::System.Type GetRowType() {
                return typeof(file_entryRow);
            }
        }

        /// <summary>
        /// A typed view of one name in a folder, with links up to its directory and down to its
        /// attributes.
        /// </summary>
        public class file_entryRow : global::System.Data.DataRow {
            private file_entryDataTable tablefile_entry;

            internal file_entryRow(global::System.Data.DataRowBuilder rb) : base(rb) {
                this.tablefile_entry = ((file_entryDataTable)(this.Table));
            }

            /// <summary>
            /// No null test; FromFolder sets the running id, from 1 upward, for every entry.
            /// </summary>
            public uint file_id {
                get { return ((uint)(this[this.tablefile_entry.file_idColumn])); }
                set { this[this.tablefile_entry.file_idColumn] = value; }
            }

            /// <summary>
            /// FromFolder stores the bare name from Path.GetFileName, with no folder part, such as
            /// "00001.m2ts".
            /// </summary>
            public string name {
                get { return ((string)(this[this.tablefile_entry.nameColumn])); }
                set { this[this.tablefile_entry.nameColumn] = value; }
            }

            public bool IsnameNull() {
                return this.IsNull(this.tablefile_entry.nameColumn);
            }

            /// <summary>
            /// No null test exists, so an unset value throws on read; FromFolder always sets it.
            /// </summary>
            public bool is_directory {
                get { return ((bool)(this[this.tablefile_entry.is_directoryColumn])); }
                set { this[this.tablefile_entry.is_directoryColumn] = value; }
            }

            /// <summary>
            /// FromFolder sets none of the three dates, so IsCreation_date_timeNull is true for its
            /// rows and this getter would throw.
            /// </summary>
            public System.DateTime Creation_date_time {
                get { return ((System.DateTime)(this[this.tablefile_entry.Creation_date_timeColumn])); }
                set { this[this.tablefile_entry.Creation_date_timeColumn] = value; }
            }

            public bool IsCreation_date_timeNull() {
                return this.IsNull(this.tablefile_entry.Creation_date_timeColumn);
            }

            /// <summary>
            /// Unset in FromFolder's data; check IsModification_date_timeNull first.
            /// </summary>
            public System.DateTime Modification_date_time {
                get { return ((System.DateTime)(this[this.tablefile_entry.Modification_date_timeColumn])); }
                set { this[this.tablefile_entry.Modification_date_timeColumn] = value; }
            }

            public bool IsModification_date_timeNull() {
                return this.IsNull(this.tablefile_entry.Modification_date_timeColumn);
            }

            /// <summary>
            /// Unset in FromFolder's data; check IsAccess_date_timeNull first.
            /// </summary>
            public System.DateTime Access_date_time {
                get { return ((System.DateTime)(this[this.tablefile_entry.Access_date_timeColumn])); }
                set { this[this.tablefile_entry.Access_date_timeColumn] = value; }
            }

            public bool IsAccess_date_timeNull() {
                return this.IsNull(this.tablefile_entry.Access_date_timeColumn);
            }

            /// <summary>
            /// Empty array when the "file_entry_File_attributes" relation is absent, and also for
            /// every entry in FromFolder's data, which adds no attributes.
            /// </summary>
            public File_attributesRow[] GetFile_attributesRows() {
                if ((this.Table.ChildRelations["file_entry_File_attributes"] == null)) {
                    return new File_attributesRow[0];
                }
                return ((File_attributesRow[])(this.GetChildRows(this.Table.ChildRelations["file_entry_File_attributes"])));
            }

            /// <summary>
            /// The setter is what FromFolder uses: e.directoryRow = dr copies dr's directory_Id
            /// into this entry's hidden directory_Id.
            /// </summary>
            public directoryRow directoryRow {
                get { return ((directoryRow)(this.GetParentRow(this.Table.ParentRelations["directory_file_entry"]))); }
                set { this.SetParentRow(value, this.Table.ParentRelations["directory_file_entry"]); }
            }
        }

        public partial class File_attributesDataTable : global::System.Data.DataTable {
            /// <summary>
            /// Two uint values and the hidden link to the owning file_entry.
            /// </summary>
            private global::System.Data.DataColumn columnMask;
            private global::System.Data.DataColumn columnFile_attributes_text;
            private global::System.Data.DataColumn columnfile_entry_Id;

            public File_attributesDataTable() {
                this.TableName = "File_attributes";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            public global::System.Data.DataColumn MaskColumn {
                get { return this.columnMask; }
            }

            public global::System.Data.DataColumn File_attributes_textColumn {
                get { return this.columnFile_attributes_text; }
            }

            public global::System.Data.DataColumn file_entry_IdColumn {
                get { return this.columnfile_entry_Id; }
            }

            public int Count {
                get { return this.Rows.Count; }
            }

            public File_attributesRow this[int index] {
                get { return ((File_attributesRow)(this.Rows[index])); }
            }

            internal void InitVars() {
                this.columnMask = base.Columns["Mask"];
                this.columnFile_attributes_text = base.Columns["File_attributes_text"];
                this.columnfile_entry_Id = base.Columns["file_entry_Id"];
            }

            /// <summary>
            /// No key of its own. file_entry_Id is an unconstrained, nullable link filled when the
            /// row gets its parent.
            /// </summary>
            private void InitClass() {
                this.columnMask = new global::System.Data.DataColumn("Mask", typeof(uint), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMask);
                this.columnFile_attributes_text = new global::System.Data.DataColumn("File_attributes_text", typeof(uint), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnFile_attributes_text);
                this.columnfile_entry_Id = new global::System.Data.DataColumn("file_entry_Id", typeof(int), null, global::System.Data.MappingType.Hidden);
                base.Columns.Add(this.columnfile_entry_Id);
            }

            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new File_attributesRow(builder);
            }

            protected override global::System.Type GetRowType() {
                return typeof(File_attributesRow);
            }
        }

        /// <summary>
        /// A typed view of one attribute row.
        /// </summary>
        public class File_attributesRow : global::System.Data.DataRow {
            private File_attributesDataTable tableFile_attributes;

            internal File_attributesRow(global::System.Data.DataRowBuilder rb) : base(rb) {
                this.tableFile_attributes = ((File_attributesDataTable)(this.Table));
            }

            /// <summary>
            /// uint with no null test; throws InvalidCastException when read unset.
            /// </summary>
            public uint Mask {
                get { return ((uint)(this[this.tableFile_attributes.MaskColumn])); }
                set { this[this.tableFile_attributes.MaskColumn] = value; }
            }

            /// <summary>
            /// uint like Mask, with no null test.
            /// </summary>
            public uint File_attributes_text {
                get { return ((uint)(this[this.tableFile_attributes.File_attributes_textColumn])); }
                set { this[this.tableFile_attributes.File_attributes_textColumn] = value; }
            }

            /// <summary>
            /// Parent file_entry through "file_entry_File_attributes"; the setter copies that
            /// entry's file_entry_Id into this row.
            /// </summary>
            public file_entryRow file_entryRow {
                get { return ((file_entryRow)(this.GetParentRow(this.Table.ParentRelations["file_entry_File_attributes"]))); }
                set { this.SetParentRow(value, this.Table.ParentRelations["file_entry_File_attributes"]); }
            }
        }

        public partial class physical_dir_structDataTable : global::System.Data.DataTable {
            /// <summary>
            /// The table's only column, its auto-numbered key.
            /// </summary>
            private global::System.Data.DataColumn columnphysical_dir_struct_Id;

            public physical_dir_structDataTable() {
                this.TableName = "physical_dir_struct";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            public global::System.Data.DataColumn physical_dir_struct_IdColumn {
                get { return this.columnphysical_dir_struct_Id; }
            }

            public int Count {
                get { return this.Rows.Count; }
            }

            public physical_dir_structRow this[int index] {
                get { return ((physical_dir_structRow)(this.Rows[index])); }
            }

            internal void InitVars() {
                this.columnphysical_dir_struct_Id = base.Columns["physical_dir_struct_Id"];
            }

            /// <summary>
            /// Same key pattern as logical_dir_struct: the primary key is auto-numbered from 0, so
            /// FromFolder's one row gets 0.
            /// </summary>
            private void InitClass() {
                this.columnphysical_dir_struct_Id = new global::System.Data.DataColumn("physical_dir_struct_Id", typeof(int), null, global::System.Data.MappingType.Hidden);
                base.Columns.Add(this.columnphysical_dir_struct_Id);
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] { this.columnphysical_dir_struct_Id }, true));
                this.columnphysical_dir_struct_Id.AutoIncrement = true;
                this.columnphysical_dir_struct_Id.AllowDBNull = false;
                this.columnphysical_dir_struct_Id.Unique = true;
            }

            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new physical_dir_structRow(builder);
            }

            protected override global::System.Type GetRowType() {
                return typeof(physical_dir_structRow);
            }
        }

        /// <summary>
        /// A typed view of the physical root row, exposing only its file children.
        /// </summary>
        public class physical_dir_structRow : global::System.Data.DataRow {
            private physical_dir_structDataTable tablephysical_dir_struct;

            internal physical_dir_structRow(global::System.Data.DataRowBuilder rb) : base(rb) {
                this.tablephysical_dir_struct = ((physical_dir_structDataTable)(this.Table));
            }

            /// <summary>
            /// Empty array when "physical_dir_struct_file" is absent. On MakeFolder's data the one
            /// row returns three file rows: readme.txt, index.bdmv and 00001.m2ts.
            /// </summary>
            public fileRow[] GetfileRows() {
                if ((this.Table.ChildRelations["physical_dir_struct_file"] == null)) {
                    return new fileRow[0];
                }
                return ((fileRow[])(this.GetChildRows(this.Table.ChildRelations["physical_dir_struct_file"])));
            }
        }

        public partial class fileDataTable : global::System.Data.DataTable {
            /// <summary>
            /// file_id is shared with file_entry; file_Id_0 is this table's own hidden key and the
            /// one file_extent rows point to.
            /// </summary>
            private global::System.Data.DataColumn columnfile_id;
            private global::System.Data.DataColumn columnfile_path;
            private global::System.Data.DataColumn columnfile_Id_0;
            private global::System.Data.DataColumn columnphysical_dir_struct_Id;

            public fileDataTable() {
                this.TableName = "file";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            public global::System.Data.DataColumn file_idColumn {
                get { return this.columnfile_id; }
            }

            public global::System.Data.DataColumn file_pathColumn {
                get { return this.columnfile_path; }
            }

            public global::System.Data.DataColumn file_Id_0Column {
                get { return this.columnfile_Id_0; }
            }

            public global::System.Data.DataColumn physical_dir_struct_IdColumn {
                get { return this.columnphysical_dir_struct_Id; }
            }

            public int Count {
                get { return this.Rows.Count; }
            }

            public fileRow this[int index] {
                get { return ((fileRow)(this.Rows[index])); }
            }

            internal void InitVars() {
                this.columnfile_id = base.Columns["file_id"];
                this.columnfile_path = base.Columns["file_path"];
                this.columnfile_Id_0 = base.Columns["file_Id_0"];
                this.columnphysical_dir_struct_Id = base.Columns["physical_dir_struct_Id"];
            }

            /// <summary>
            /// file_Id_0 is the auto-numbered primary key, so the three files get 0, 1 and 2 in
            /// FromFolder. physical_dir_struct_Id is the unconstrained hidden parent link.
            /// </summary>
            private void InitClass() {
                this.columnfile_id = new global::System.Data.DataColumn("file_id", typeof(uint), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnfile_id);
                this.columnfile_path = new global::System.Data.DataColumn("file_path", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnfile_path);
                // Distinct from file_id: file_id holds 2, 4 and 5 for MakeFolder's files, while
                // this key holds 0, 1 and 2.
                this.columnfile_Id_0 = new global::System.Data.DataColumn("file_Id_0", typeof(int), null, global::System.Data.MappingType.Hidden);
                base.Columns.Add(this.columnfile_Id_0);
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] { this.columnfile_Id_0 }, true));
                this.columnfile_Id_0.AutoIncrement = true;
                this.columnfile_Id_0.AllowDBNull = false;
                this.columnfile_Id_0.Unique = true;
                // Nullable and unconstrained, so a file row may exist before its physical parent
                // is set.
                this.columnphysical_dir_struct_Id = new global::System.Data.DataColumn("physical_dir_struct_Id", typeof(int), null, global::System.Data.MappingType.Hidden);
                base.Columns.Add(this.columnphysical_dir_struct_Id);
            }

            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new fileRow(builder);
            }

            protected override global::System.Type GetRowType() {
                return typeof(fileRow);
            }
        }

        /// <summary>
        /// A typed view of one regular file, with links up to the physical root and down to its
        /// extents.
        /// </summary>
        public class fileRow : global::System.Data.DataRow {
            private fileDataTable tablefile;

            internal fileRow(global::System.Data.DataRowBuilder rb) : base(rb) {
                this.tablefile = ((fileDataTable)(this.Table));
            }

            /// <summary>
            /// Matches the file_entry of the same file: readme.txt 2, index.bdmv 4, 00001.m2ts 5 in
            /// FromFolder.
            /// </summary>
            public uint file_id {
                get { return ((uint)(this[this.tablefile.file_idColumn])); }
                set { this[this.tablefile.file_idColumn] = value; }
            }

            /// <summary>
            /// FromFolder stores the full source path, from which the file's bytes are taken into
            /// the image.
            /// </summary>
            public string file_path {
                get { return ((string)(this[this.tablefile.file_pathColumn])); }
                set { this[this.tablefile.file_pathColumn] = value; }
            }

            /// <summary>
            /// True while file_path holds DBNull; the getter above would throw in that state.
            /// </summary>
            public bool Isfile_pathNull() {
                return this.IsNull(this.tablefile.file_pathColumn);
            }

            /// <summary>
            /// Empty array when "file_file_extent" is absent. FromFolder gives each file exactly
            /// one extent row.
            /// </summary>
            public file_extentRow[] Getfile_extentRows() {
                if ((this.Table.ChildRelations["file_file_extent"] == null)) {
                    return new file_extentRow[0];
                }
                return ((file_extentRow[])(this.GetChildRows(this.Table.ChildRelations["file_file_extent"])));
            }

            /// <summary>
            /// FromFolder sets this with the typed setter, copying the physical root's key into
            /// physical_dir_struct_Id.
            /// </summary>
            public physical_dir_structRow physical_dir_structRow {
                get { return ((physical_dir_structRow)(this.GetParentRow(this.Table.ParentRelations["physical_dir_struct_file"]))); }
                set { this.SetParentRow(value, this.Table.ParentRelations["physical_dir_struct_file"]); }
            }
        }

        public partial class file_extentDataTable : global::System.Data.DataTable {
            /// <summary>
            /// LBN, byte length, BP and the hidden link to the owning file row.
            /// </summary>
            private global::System.Data.DataColumn columnLBN;
            private global::System.Data.DataColumn columnextent_length;
            private global::System.Data.DataColumn columnBP;
            private global::System.Data.DataColumn columnfile_Id_0;

            public file_extentDataTable() {
                this.TableName = "file_extent";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            public global::System.Data.DataColumn LBNColumn {
                get { return this.columnLBN; }
            }

            public global::System.Data.DataColumn extent_lengthColumn {
                get { return this.columnextent_length; }
            }

            public global::System.Data.DataColumn BPColumn {
                get { return this.columnBP; }
            }

            public global::System.Data.DataColumn file_Id_0Column {
                get { return this.columnfile_Id_0; }
            }

            public int Count {
                get { return this.Rows.Count; }
            }

            public file_extentRow this[int index] {
                get { return ((file_extentRow)(this.Rows[index])); }
            }

            internal void InitVars() {
                this.columnLBN = base.Columns["LBN"];
                this.columnextent_length = base.Columns["extent_length"];
                this.columnBP = base.Columns["BP"];
                this.columnfile_Id_0 = base.Columns["file_Id_0"];
            }

            /// <summary>
            /// BP is a ulong, the only 64-bit column in the data set; the other values here are
            /// uint. file_Id_0 is the unconstrained hidden parent link.
            /// </summary>
            private void InitClass() {
                this.columnLBN = new global::System.Data.DataColumn("LBN", typeof(uint), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLBN);
                this.columnextent_length = new global::System.Data.DataColumn("extent_length", typeof(uint), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnextent_length);
                this.columnBP = new global::System.Data.DataColumn("BP", typeof(ulong), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnBP);
                // Carries the owning file's file_Id_0 once SetParentRow links the extent to its
                // file.
                this.columnfile_Id_0 = new global::System.Data.DataColumn("file_Id_0", typeof(int), null, global::System.Data.MappingType.Hidden);
                base.Columns.Add(this.columnfile_Id_0);
            }

            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new file_extentRow(builder);
            }

            protected override global::System.Type GetRowType() {
                return typeof(file_extentRow);
            }
        }

        /// <summary>
        /// A typed view of one extent.
        /// </summary>
        public class file_extentRow : global::System.Data.DataRow {
            private file_extentDataTable tablefile_extent;

            internal file_extentRow(global::System.Data.DataRowBuilder rb) : base(rb) {
                this.tablefile_extent = ((file_extentDataTable)(this.Table));
            }

            /// <summary>
            /// First block of the extent. FromFolder gives MakeFolder's files 96, 97 and 98, each
            /// right after the blocks of the one before.
            /// </summary>
            public uint LBN {
                get { return ((uint)(this[this.tablefile_extent.LBNColumn])); }
                set { this[this.tablefile_extent.LBNColumn] = value; }
            }

            /// <summary>
            /// A length in bytes, not blocks: 5, 8 and 300000 for MakeFolder's files. The blocks
            /// used are this value rounded up to a multiple of 2048.
            /// </summary>
            public uint extent_length {
                get { return ((uint)(this[this.tablefile_extent.extent_lengthColumn])); }
                set { this[this.tablefile_extent.extent_lengthColumn] = value; }
            }

            /// <summary>
            /// The unboxing cast needs a ulong, which FromFolder supplies as 0UL; an unset value
            /// throws InvalidCastException.
            /// </summary>
            public ulong BP {
                get { return ((ulong)(this[this.tablefile_extent.BPColumn])); }
                set { this[this.tablefile_extent.BPColumn] = value; }
            }

            /// <summary>
            /// Parent file through "file_file_extent"; FromFolder links it by calling SetParentRow
            /// with the relation directly.
            /// </summary>
            public fileRow fileRow {
                get { return ((fileRow)(this.GetParentRow(this.Table.ParentRelations["file_file_extent"]))); }
                set { this.SetParentRow(value, this.Table.ParentRelations["file_file_extent"]); }
            }
        }

        public partial class unallocated_space_bitmapDataTable : global::System.Data.DataTable {
            /// <summary>
            /// Two uint columns and no key.
            /// </summary>
            private global::System.Data.DataColumn columnLBN;
            private global::System.Data.DataColumn columnlength;

            public unallocated_space_bitmapDataTable() {
                this.TableName = "unallocated_space_bitmap";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            public global::System.Data.DataColumn LBNColumn {
                get { return this.columnLBN; }
            }

            public global::System.Data.DataColumn lengthColumn {
                get { return this.columnlength; }
            }

            public int Count {
                get { return this.Rows.Count; }
            }

            public unallocated_space_bitmapRow this[int index] {
                get { return ((unallocated_space_bitmapRow)(this.Rows[index])); }
            }

            internal void InitVars() {
                this.columnLBN = base.Columns["LBN"];
                this.columnlength = base.Columns["length"];
            }

            /// <summary>
            /// Two uint Element columns with no constraint or relation.
            /// </summary>
            private void InitClass() {
                this.columnLBN = new global::System.Data.DataColumn("LBN", typeof(uint), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLBN);
                this.columnlength = new global::System.Data.DataColumn("length", typeof(uint), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnlength);
            }

            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new unallocated_space_bitmapRow(builder);
            }

            protected override global::System.Type GetRowType() {
                return typeof(unallocated_space_bitmapRow);
            }
        }

        /// <summary>
        /// A typed view of one bitmap row.
        /// </summary>
        public class unallocated_space_bitmapRow : global::System.Data.DataRow {
            private unallocated_space_bitmapDataTable tableunallocated_space_bitmap;

            internal unallocated_space_bitmapRow(global::System.Data.DataRowBuilder rb) : base(rb) {
                this.tableunallocated_space_bitmap = ((unallocated_space_bitmapDataTable)(this.Table));
            }

            /// <summary>
            /// uint with no null test; throws when read unset.
            /// </summary>
            public uint LBN {
                get { return ((uint)(this[this.tableunallocated_space_bitmap.LBNColumn])); }
                set { this[this.tableunallocated_space_bitmap.LBNColumn] = value; }
            }

            /// <summary>
            /// Same as LBN: uint, with no null test.
            /// </summary>
            public uint length {
                get { return ((uint)(this[this.tableunallocated_space_bitmap.lengthColumn])); }
                set { this[this.tableunallocated_space_bitmap.lengthColumn] = value; }
            }
        }

        public partial class metadataDataTable : global::System.Data.DataTable {
            /// <summary>
            /// The file entry LBN and the hidden key that metadata_extent rows point to.
            /// </summary>
            private global::System.Data.DataColumn columnfile_entry_LBN;
            private global::System.Data.DataColumn columnmetadata_Id;

            public metadataDataTable() {
                this.TableName = "metadata";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            public global::System.Data.DataColumn file_entry_LBNColumn {
                get { return this.columnfile_entry_LBN; }
            }

            public global::System.Data.DataColumn metadata_IdColumn {
                get { return this.columnmetadata_Id; }
            }

            public int Count {
                get { return this.Rows.Count; }
            }

            public metadataRow this[int index] {
                get { return ((metadataRow)(this.Rows[index])); }
            }

            internal void InitVars() {
                this.columnfile_entry_LBN = base.Columns["file_entry_LBN"];
                this.columnmetadata_Id = base.Columns["metadata_Id"];
            }

            /// <summary>
            /// metadata_Id is the auto-numbered primary key, so FromFolder's single row gets 0.
            /// </summary>
            private void InitClass() {
                this.columnfile_entry_LBN = new global::System.Data.DataColumn("file_entry_LBN", typeof(uint), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnfile_entry_LBN);
                this.columnmetadata_Id = new global::System.Data.DataColumn("metadata_Id", typeof(int), null, global::System.Data.MappingType.Hidden);
                base.Columns.Add(this.columnmetadata_Id);
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] { this.columnmetadata_Id }, true));
                this.columnmetadata_Id.AutoIncrement = true;
                this.columnmetadata_Id.AllowDBNull = false;
                this.columnmetadata_Id.Unique = true;
            }

            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new metadataRow(builder);
            }

            protected override global::System.Type GetRowType() {
                return typeof(metadataRow);
            }
        }

        public partial class metadataRow : global::System.Data.DataRow {
            /// <summary>
            /// The owning table, cast once for the property below.
            /// </summary>
            private metadataDataTable tablemetadata;

            internal metadataRow(global::System.Data.DataRowBuilder rb) : base(rb) {
                this.tablemetadata = ((metadataDataTable)(this.Table));
            }

            /// <summary>
            /// No null test. FromFolder passes 0, putting the metadata file entry at the start of
            /// the logical volume.
            /// </summary>
            public uint file_entry_LBN {
                get { return ((uint)(this[this.tablemetadata.file_entry_LBNColumn])); }
                set { this[this.tablemetadata.file_entry_LBNColumn] = value; }
            }
        }

        public partial class metadata_extentDataTable : global::System.Data.DataTable {
            /// <summary>
            /// LBN, byte length and the hidden link to the metadata row.
            /// </summary>
            private global::System.Data.DataColumn columnLBN;
            private global::System.Data.DataColumn columnextent_length;
            private global::System.Data.DataColumn columnmetadata_Id;

            public metadata_extentDataTable() {
                this.TableName = "metadata_extent";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            public global::System.Data.DataColumn LBNColumn {
                get { return this.columnLBN; }
            }

            public global::System.Data.DataColumn extent_lengthColumn {
                get { return this.columnextent_length; }
            }

            public global::System.Data.DataColumn metadata_IdColumn {
                get { return this.columnmetadata_Id; }
            }

            public int Count {
                get { return this.Rows.Count; }
            }

            public metadata_extentRow this[int index] {
                get { return ((metadata_extentRow)(this.Rows[index])); }
            }

            internal void InitVars() {
                this.columnLBN = base.Columns["LBN"];
                this.columnextent_length = base.Columns["extent_length"];
                this.columnmetadata_Id = base.Columns["metadata_Id"];
            }

            /// <summary>
            /// Two uint Element columns and the unconstrained hidden metadata_Id link, which
            /// SetParentRow fills.
            /// </summary>
            private void InitClass() {
                this.columnLBN = new global::System.Data.DataColumn("LBN", typeof(uint), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLBN);
                this.columnextent_length = new global::System.Data.DataColumn("extent_length", typeof(uint), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnextent_length);
                this.columnmetadata_Id = new global::System.Data.DataColumn("metadata_Id", typeof(int), null, global::System.Data.MappingType.Hidden);
                base.Columns.Add(this.columnmetadata_Id);
            }

            /// <summary>
            /// FromFolder fills these rows through the untyped indexer by column name, such as
            /// me["LBN"].
            /// </summary>
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new metadata_extentRow(builder);
            }

            protected override global::System.Type GetRowType() {
                return typeof(metadata_extentRow);
            }
        }

        public partial class metadata_mirrorDataTable : global::System.Data.DataTable {
            /// <summary>
            /// The mirror's file entry LBN and its hidden key.
            /// </summary>
            private global::System.Data.DataColumn columnfile_entry_LBN;
            private global::System.Data.DataColumn columnmetadata_mirror_Id;

            public metadata_mirrorDataTable() {
                this.TableName = "metadata_mirror";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            public global::System.Data.DataColumn file_entry_LBNColumn {
                get { return this.columnfile_entry_LBN; }
            }

            public global::System.Data.DataColumn metadata_mirror_IdColumn {
                get { return this.columnmetadata_mirror_Id; }
            }

            public int Count {
                get { return this.Rows.Count; }
            }

            public metadata_mirrorRow this[int index] {
                get { return ((metadata_mirrorRow)(this.Rows[index])); }
            }

            internal void InitVars() {
                this.columnfile_entry_LBN = base.Columns["file_entry_LBN"];
                this.columnmetadata_mirror_Id = base.Columns["metadata_mirror_Id"];
            }

            /// <summary>
            /// Same pattern as metadata: metadata_mirror_Id is the auto-numbered primary key, 0 for
            /// FromFolder's one row.
            /// </summary>
            private void InitClass() {
                this.columnfile_entry_LBN = new global::System.Data.DataColumn("file_entry_LBN", typeof(uint), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnfile_entry_LBN);
                this.columnmetadata_mirror_Id = new global::System.Data.DataColumn("metadata_mirror_Id", typeof(int), null, global::System.Data.MappingType.Hidden);
                base.Columns.Add(this.columnmetadata_mirror_Id);
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] { this.columnmetadata_mirror_Id }, true));
                this.columnmetadata_mirror_Id.AutoIncrement = true;
                this.columnmetadata_mirror_Id.AllowDBNull = false;
                this.columnmetadata_mirror_Id.Unique = true;
            }

            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new metadata_mirrorRow(builder);
            }

            protected override global::System.Type GetRowType() {
                return typeof(metadata_mirrorRow);
            }
        }

        public partial class metadata_mirror_extentDataTable : global::System.Data.DataTable {
            /// <summary>
            /// LBN, byte length and the hidden link to the metadata_mirror row.
            /// </summary>
            private global::System.Data.DataColumn columnLBN;
            private global::System.Data.DataColumn columnextent_length;
            private global::System.Data.DataColumn columnmetadata_mirror_Id;

            public metadata_mirror_extentDataTable() {
                this.TableName = "metadata_mirror_extent";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            public global::System.Data.DataColumn LBNColumn {
                get { return this.columnLBN; }
            }

            public global::System.Data.DataColumn extent_lengthColumn {
                get { return this.columnextent_length; }
            }

            public global::System.Data.DataColumn metadata_mirror_IdColumn {
                get { return this.columnmetadata_mirror_Id; }
            }

            public int Count {
                get { return this.Rows.Count; }
            }

            public metadata_mirror_extentRow this[int index] {
                get { return ((metadata_mirror_extentRow)(this.Rows[index])); }
            }

            internal void InitVars() {
                this.columnLBN = base.Columns["LBN"];
                this.columnextent_length = base.Columns["extent_length"];
                this.columnmetadata_mirror_Id = base.Columns["metadata_mirror_Id"];
            }

            /// <summary>
            /// Two uint Element columns and the unconstrained hidden metadata_mirror_Id link.
            /// </summary>
            private void InitClass() {
                this.columnLBN = new global::System.Data.DataColumn("LBN", typeof(uint), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLBN);
                this.columnextent_length = new global::System.Data.DataColumn("extent_length", typeof(uint), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnextent_length);
                this.columnmetadata_mirror_Id = new global::System.Data.DataColumn("metadata_mirror_Id", typeof(int), null, global::System.Data.MappingType.Hidden);
                base.Columns.Add(this.columnmetadata_mirror_Id);
            }

            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new metadata_mirror_extentRow(builder);
            }

            protected override global::System.Type GetRowType() {
                return typeof(metadata_mirror_extentRow);
            }
        }

        public partial class named_streamsDataTable : global::System.Data.DataTable {
            /// <summary>
            /// The table's only column, its auto-numbered key.
            /// </summary>
            private global::System.Data.DataColumn columnnamed_streams_Id;

            public named_streamsDataTable() {
                this.TableName = "named_streams";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            public global::System.Data.DataColumn named_streams_IdColumn {
                get { return this.columnnamed_streams_Id; }
            }

            public int Count {
                get { return this.Rows.Count; }
            }

            public named_streamsRow this[int index] {
                get { return ((named_streamsRow)(this.Rows[index])); }
            }

            internal void InitVars() {
                this.columnnamed_streams_Id = base.Columns["named_streams_Id"];
            }

            /// <summary>
            /// named_streams_Id is the auto-numbered primary key that named_stream rows carry as
            /// their link.
            /// </summary>
            private void InitClass() {
                this.columnnamed_streams_Id = new global::System.Data.DataColumn("named_streams_Id", typeof(int), null, global::System.Data.MappingType.Hidden);
                base.Columns.Add(this.columnnamed_streams_Id);
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] { this.columnnamed_streams_Id }, true));
                this.columnnamed_streams_Id.AutoIncrement = true;
                this.columnnamed_streams_Id.AllowDBNull = false;
                this.columnnamed_streams_Id.Unique = true;
            }

            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new named_streamsRow(builder);
            }

            protected override global::System.Type GetRowType() {
                return typeof(named_streamsRow);
            }
        }

        public partial class named_streamDataTable : global::System.Data.DataTable {
            /// <summary>
            /// Identity, name, path, placement and the hidden link to a named_streams row.
            /// </summary>
            private global::System.Data.DataColumn columnfile_id;
            private global::System.Data.DataColumn columnfile_name;
            private global::System.Data.DataColumn columnfile_path;
            private global::System.Data.DataColumn columnLBN;
            private global::System.Data.DataColumn columnextent_length;
            private global::System.Data.DataColumn columnnamed_streams_Id;

            public named_streamDataTable() {
                this.TableName = "named_stream";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            public global::System.Data.DataColumn file_idColumn {
                get { return this.columnfile_id; }
            }

            public global::System.Data.DataColumn file_nameColumn {
                get { return this.columnfile_name; }
            }

            public global::System.Data.DataColumn file_pathColumn {
                get { return this.columnfile_path; }
            }

            public global::System.Data.DataColumn LBNColumn {
                get { return this.columnLBN; }
            }

            public global::System.Data.DataColumn extent_lengthColumn {
                get { return this.columnextent_length; }
            }

            public global::System.Data.DataColumn named_streams_IdColumn {
                get { return this.columnnamed_streams_Id; }
            }

            public int Count {
                get { return this.Rows.Count; }
            }

            public named_streamRow this[int index] {
                get { return ((named_streamRow)(this.Rows[index])); }
            }

            internal void InitVars() {
                this.columnfile_id = base.Columns["file_id"];
                this.columnfile_name = base.Columns["file_name"];
                this.columnfile_path = base.Columns["file_path"];
                this.columnLBN = base.Columns["LBN"];
                this.columnextent_length = base.Columns["extent_length"];
                this.columnnamed_streams_Id = base.Columns["named_streams_Id"];
            }

            /// <summary>
            /// Two strings, three uints and the unconstrained hidden named_streams_Id link.
            /// </summary>
            private void InitClass() {
                this.columnfile_id = new global::System.Data.DataColumn("file_id", typeof(uint), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnfile_id);
                this.columnfile_name = new global::System.Data.DataColumn("file_name", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnfile_name);
                this.columnfile_path = new global::System.Data.DataColumn("file_path", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnfile_path);
                this.columnLBN = new global::System.Data.DataColumn("LBN", typeof(uint), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLBN);
                this.columnextent_length = new global::System.Data.DataColumn("extent_length", typeof(uint), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnextent_length);
                this.columnnamed_streams_Id = new global::System.Data.DataColumn("named_streams_Id", typeof(int), null, global::System.Data.MappingType.Hidden);
                base.Columns.Add(this.columnnamed_streams_Id);
            }

            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new named_streamRow(builder);
            }

            protected override global::System.Type GetRowType() {
                return typeof(named_streamRow);
            }
        }

        public partial class compressed_fileDataTable : global::System.Data.DataTable {
            /// <summary>
            /// Two uint columns and a name, with no key.
            /// </summary>
            private global::System.Data.DataColumn columnLSNss;
            private global::System.Data.DataColumn columnLSNse;
            private global::System.Data.DataColumn columnoriginal_file_name;

            public compressed_fileDataTable() {
                this.TableName = "compressed_file";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            public global::System.Data.DataColumn LSNssColumn {
                get { return this.columnLSNss; }
            }

            public global::System.Data.DataColumn LSNseColumn {
                get { return this.columnLSNse; }
            }

            public global::System.Data.DataColumn original_file_nameColumn {
                get { return this.columnoriginal_file_name; }
            }

            public int Count {
                get { return this.Rows.Count; }
            }

            public compressed_fileRow this[int index] {
                get { return ((compressed_fileRow)(this.Rows[index])); }
            }

            internal void InitVars() {
                this.columnLSNss = base.Columns["LSNss"];
                this.columnLSNse = base.Columns["LSNse"];
                this.columnoriginal_file_name = base.Columns["original_file_name"];
            }

            /// <summary>
            /// Three Element columns with no constraint, so rows here are not joined to any other
            /// table.
            /// </summary>
            private void InitClass() {
                this.columnLSNss = new global::System.Data.DataColumn("LSNss", typeof(uint), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLSNss);
                this.columnLSNse = new global::System.Data.DataColumn("LSNse", typeof(uint), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLSNse);
                this.columnoriginal_file_name = new global::System.Data.DataColumn("original_file_name", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnoriginal_file_name);
            }

            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new compressed_fileRow(builder);
            }

            protected override global::System.Type GetRowType() {
                return typeof(compressed_fileRow);
            }
        }

        public partial class outputDataTable : global::System.Data.DataTable {
            /// <summary>
            /// Six string columns naming the output files and their digests.
            /// </summary>
            private global::System.Data.DataColumn columnFilename_Image;
            private global::System.Data.DataColumn columnFilename_Image0;
            private global::System.Data.DataColumn columnFilename_Image1;
            private global::System.Data.DataColumn columnFilename_Image_digest;
            private global::System.Data.DataColumn columnFilename_Image0_digest;
            private global::System.Data.DataColumn columnFilename_Image1_digest;

            public outputDataTable() {
                this.TableName = "output";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            public global::System.Data.DataColumn Filename_ImageColumn {
                get { return this.columnFilename_Image; }
            }

            public global::System.Data.DataColumn Filename_Image0Column {
                get { return this.columnFilename_Image0; }
            }

            public global::System.Data.DataColumn Filename_Image1Column {
                get { return this.columnFilename_Image1; }
            }

            public global::System.Data.DataColumn Filename_Image_digestColumn {
                get { return this.columnFilename_Image_digest; }
            }

            public global::System.Data.DataColumn Filename_Image0_digestColumn {
                get { return this.columnFilename_Image0_digest; }
            }

            public global::System.Data.DataColumn Filename_Image1_digestColumn {
                get { return this.columnFilename_Image1_digest; }
            }

            public int Count {
                get { return this.Rows.Count; }
            }

            public outputRow this[int index] {
                get { return ((outputRow)(this.Rows[index])); }
            }

            internal void InitVars() {
                this.columnFilename_Image = base.Columns["Filename_Image"];
                this.columnFilename_Image0 = base.Columns["Filename_Image0"];
                this.columnFilename_Image1 = base.Columns["Filename_Image1"];
                this.columnFilename_Image_digest = base.Columns["Filename_Image_digest"];
                this.columnFilename_Image0_digest = base.Columns["Filename_Image0_digest"];
                this.columnFilename_Image1_digest = base.Columns["Filename_Image1_digest"];
            }

            /// <summary>
            /// Six string Element columns, all allowing DBNull. FromFolder sets every one, with
            /// empty strings for the two layer digests.
            /// </summary>
            private void InitClass() {
                this.columnFilename_Image = new global::System.Data.DataColumn("Filename_Image", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnFilename_Image);
                this.columnFilename_Image0 = new global::System.Data.DataColumn("Filename_Image0", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnFilename_Image0);
                this.columnFilename_Image1 = new global::System.Data.DataColumn("Filename_Image1", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnFilename_Image1);
                this.columnFilename_Image_digest = new global::System.Data.DataColumn("Filename_Image_digest", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnFilename_Image_digest);
                this.columnFilename_Image0_digest = new global::System.Data.DataColumn("Filename_Image0_digest", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnFilename_Image0_digest);
                this.columnFilename_Image1_digest = new global::System.Data.DataColumn("Filename_Image1_digest", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnFilename_Image1_digest);
            }

            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new outputRow(builder);
            }

            protected override global::System.Type GetRowType() {
                return typeof(outputRow);
            }
        }

        public partial class alloc_logDataTable : global::System.Data.DataTable {
            /// <summary>
            /// Three uint length columns.
            /// </summary>
            private global::System.Data.DataColumn columnlogical_volume_length;
            private global::System.Data.DataColumn columnmetadata_file_length;
            private global::System.Data.DataColumn columnunallocated_space_bitmap_length;

            public alloc_logDataTable() {
                this.TableName = "alloc_log";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            public global::System.Data.DataColumn logical_volume_lengthColumn {
                get { return this.columnlogical_volume_length; }
            }

            public global::System.Data.DataColumn metadata_file_lengthColumn {
                get { return this.columnmetadata_file_length; }
            }

            public global::System.Data.DataColumn unallocated_space_bitmap_lengthColumn {
                get { return this.columnunallocated_space_bitmap_length; }
            }

            public int Count {
                get { return this.Rows.Count; }
            }

            public alloc_logRow this[int index] {
                get { return ((alloc_logRow)(this.Rows[index])); }
            }

            internal void InitVars() {
                this.columnlogical_volume_length = base.Columns["logical_volume_length"];
                this.columnmetadata_file_length = base.Columns["metadata_file_length"];
                this.columnunallocated_space_bitmap_length = base.Columns["unallocated_space_bitmap_length"];
            }

            /// <summary>
            /// Three uint Element columns with no key or relation.
            /// </summary>
            private void InitClass() {
                this.columnlogical_volume_length = new global::System.Data.DataColumn("logical_volume_length", typeof(uint), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnlogical_volume_length);
                this.columnmetadata_file_length = new global::System.Data.DataColumn("metadata_file_length", typeof(uint), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnmetadata_file_length);
                this.columnunallocated_space_bitmap_length = new global::System.Data.DataColumn("unallocated_space_bitmap_length", typeof(uint), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnunallocated_space_bitmap_length);
            }

            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new alloc_logRow(builder);
            }

            protected override global::System.Type GetRowType() {
                return typeof(alloc_logRow);
            }
        }

        public partial class Common_dataDataTable : global::System.Data.DataTable {
            /// <summary>
            /// The table's only column.
            /// </summary>
            private global::System.Data.DataColumn columnCommon_date_time;

            public Common_dataDataTable() {
                this.TableName = "Common_data";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            public global::System.Data.DataColumn Common_date_timeColumn {
                get { return this.columnCommon_date_time; }
            }

            public int Count {
                get { return this.Rows.Count; }
            }

            public Common_dataRow this[int index] {
                get { return ((Common_dataRow)(this.Rows[index])); }
            }

            internal void InitVars() {
                this.columnCommon_date_time = base.Columns["Common_date_time"];
            }

            /// <summary>
            /// One DateTime Element column with no key.
            /// </summary>
            private void InitClass() {
                this.columnCommon_date_time = new global::System.Data.DataColumn("Common_date_time", typeof(System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCommon_date_time);
            }

            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new Common_dataRow(builder);
            }

            protected override global::System.Type GetRowType() {
                return typeof(Common_dataRow);
            }
        }

        public partial class UID_mapping_dataDataTable : global::System.Data.DataTable {
            /// <summary>
            /// The table's only column, its auto-numbered key.
            /// </summary>
            private global::System.Data.DataColumn columnUID_mapping_data_Id;

            public UID_mapping_dataDataTable() {
                this.TableName = "UID_mapping_data";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            public global::System.Data.DataColumn UID_mapping_data_IdColumn {
                get { return this.columnUID_mapping_data_Id; }
            }

            public int Count {
                get { return this.Rows.Count; }
            }

            public UID_mapping_dataRow this[int index] {
                get { return ((UID_mapping_dataRow)(this.Rows[index])); }
            }

            internal void InitVars() {
                this.columnUID_mapping_data_Id = base.Columns["UID_mapping_data_Id"];
            }

            /// <summary>
            /// UID_mapping_data_Id is the auto-numbered primary key that UID_mapping_data_extent
            /// rows carry.
            /// </summary>
            private void InitClass() {
                this.columnUID_mapping_data_Id = new global::System.Data.DataColumn("UID_mapping_data_Id", typeof(int), null, global::System.Data.MappingType.Hidden);
                base.Columns.Add(this.columnUID_mapping_data_Id);
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] { this.columnUID_mapping_data_Id }, true));
                this.columnUID_mapping_data_Id.AutoIncrement = true;
                this.columnUID_mapping_data_Id.AllowDBNull = false;
                this.columnUID_mapping_data_Id.Unique = true;
            }

            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new UID_mapping_dataRow(builder);
            }

            protected override global::System.Type GetRowType() {
                return typeof(UID_mapping_dataRow);
            }
        }

        public partial class UID_mapping_data_extentDataTable : global::System.Data.DataTable {
            /// <summary>
            /// LBN, byte length and the hidden parent link.
            /// </summary>
            private global::System.Data.DataColumn columnLBN;
            private global::System.Data.DataColumn columnextent_length;
            private global::System.Data.DataColumn columnUID_mapping_data_Id;

            public UID_mapping_data_extentDataTable() {
                this.TableName = "UID_mapping_data_extent";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            public global::System.Data.DataColumn LBNColumn {
                get { return this.columnLBN; }
            }

            public global::System.Data.DataColumn extent_lengthColumn {
                get { return this.columnextent_length; }
            }

            public global::System.Data.DataColumn UID_mapping_data_IdColumn {
                get { return this.columnUID_mapping_data_Id; }
            }

            public int Count {
                get { return this.Rows.Count; }
            }

            public UID_mapping_data_extentRow this[int index] {
                get { return ((UID_mapping_data_extentRow)(this.Rows[index])); }
            }

            internal void InitVars() {
                this.columnLBN = base.Columns["LBN"];
                this.columnextent_length = base.Columns["extent_length"];
                this.columnUID_mapping_data_Id = base.Columns["UID_mapping_data_Id"];
            }

            /// <summary>
            /// Two uint Element columns and the unconstrained hidden UID_mapping_data_Id link.
            /// </summary>
            private void InitClass() {
                this.columnLBN = new global::System.Data.DataColumn("LBN", typeof(uint), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLBN);
                this.columnextent_length = new global::System.Data.DataColumn("extent_length", typeof(uint), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnextent_length);
                this.columnUID_mapping_data_Id = new global::System.Data.DataColumn("UID_mapping_data_Id", typeof(int), null, global::System.Data.MappingType.Hidden);
                base.Columns.Add(this.columnUID_mapping_data_Id);
            }

            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new UID_mapping_data_extentRow(builder);
            }

            protected override global::System.Type GetRowType() {
                return typeof(UID_mapping_data_extentRow);
            }
        }

        public partial class SSIF_infoDataTable : global::System.Data.DataTable {
            /// <summary>
            /// The table's only column, its auto-numbered key.
            /// </summary>
            private global::System.Data.DataColumn columnSSIF_info_Id;

            public SSIF_infoDataTable() {
                this.TableName = "SSIF_info";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            public global::System.Data.DataColumn SSIF_info_IdColumn {
                get { return this.columnSSIF_info_Id; }
            }

            public int Count {
                get { return this.Rows.Count; }
            }

            public SSIF_infoRow this[int index] {
                get { return ((SSIF_infoRow)(this.Rows[index])); }
            }

            internal void InitVars() {
                this.columnSSIF_info_Id = base.Columns["SSIF_info_Id"];
            }

            /// <summary>
            /// SSIF_info_Id is the auto-numbered primary key that SSIF_file rows carry.
            /// </summary>
            private void InitClass() {
                this.columnSSIF_info_Id = new global::System.Data.DataColumn("SSIF_info_Id", typeof(int), null, global::System.Data.MappingType.Hidden);
                base.Columns.Add(this.columnSSIF_info_Id);
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] { this.columnSSIF_info_Id }, true));
                this.columnSSIF_info_Id.AutoIncrement = true;
                this.columnSSIF_info_Id.AllowDBNull = false;
                this.columnSSIF_info_Id.Unique = true;
            }

            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new SSIF_infoRow(builder);
            }

            protected override global::System.Type GetRowType() {
                return typeof(SSIF_infoRow);
            }
        }

        public partial class SSIF_fileDataTable : global::System.Data.DataTable {
            /// <summary>
            /// file_id, this table's own key and the link to SSIF_info.
            /// </summary>
            private global::System.Data.DataColumn columnfile_id;
            private global::System.Data.DataColumn columnSSIF_file_Id;
            private global::System.Data.DataColumn columnSSIF_info_Id;

            public SSIF_fileDataTable() {
                this.TableName = "SSIF_file";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            public global::System.Data.DataColumn file_idColumn {
                get { return this.columnfile_id; }
            }

            public global::System.Data.DataColumn SSIF_file_IdColumn {
                get { return this.columnSSIF_file_Id; }
            }

            public global::System.Data.DataColumn SSIF_info_IdColumn {
                get { return this.columnSSIF_info_Id; }
            }

            public int Count {
                get { return this.Rows.Count; }
            }

            public SSIF_fileRow this[int index] {
                get { return ((SSIF_fileRow)(this.Rows[index])); }
            }

            internal void InitVars() {
                this.columnfile_id = base.Columns["file_id"];
                this.columnSSIF_file_Id = base.Columns["SSIF_file_Id"];
                this.columnSSIF_info_Id = base.Columns["SSIF_info_Id"];
            }

            /// <summary>
            /// SSIF_file_Id is the auto-numbered primary key, carried by both Base_file and
            /// Dependent_file. SSIF_info_Id is the unconstrained hidden link up.
            /// </summary>
            private void InitClass() {
                this.columnfile_id = new global::System.Data.DataColumn("file_id", typeof(uint), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnfile_id);
                this.columnSSIF_file_Id = new global::System.Data.DataColumn("SSIF_file_Id", typeof(int), null, global::System.Data.MappingType.Hidden);
                base.Columns.Add(this.columnSSIF_file_Id);
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] { this.columnSSIF_file_Id }, true));
                this.columnSSIF_file_Id.AutoIncrement = true;
                this.columnSSIF_file_Id.AllowDBNull = false;
                this.columnSSIF_file_Id.Unique = true;
                this.columnSSIF_info_Id = new global::System.Data.DataColumn("SSIF_info_Id", typeof(int), null, global::System.Data.MappingType.Hidden);
                base.Columns.Add(this.columnSSIF_info_Id);
            }

            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new SSIF_fileRow(builder);
            }

            protected override global::System.Type GetRowType() {
                return typeof(SSIF_fileRow);
            }
        }

        public partial class Base_fileDataTable : global::System.Data.DataTable {
            /// <summary>
            /// file_id and the hidden link to the owning SSIF_file row.
            /// </summary>
            private global::System.Data.DataColumn columnfile_id;
            private global::System.Data.DataColumn columnSSIF_file_Id;

            public Base_fileDataTable() {
                this.TableName = "Base_file";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            public global::System.Data.DataColumn file_idColumn {
                get { return this.columnfile_id; }
            }

            public global::System.Data.DataColumn SSIF_file_IdColumn {
                get { return this.columnSSIF_file_Id; }
            }

            public int Count {
                get { return this.Rows.Count; }
            }

            public Base_fileRow this[int index] {
                get { return ((Base_fileRow)(this.Rows[index])); }
            }

            internal void InitVars() {
                this.columnfile_id = base.Columns["file_id"];
                this.columnSSIF_file_Id = base.Columns["SSIF_file_Id"];
            }

            /// <summary>
            /// One uint Element column and the unconstrained hidden SSIF_file_Id link, with no key
            /// of its own.
            /// </summary>
            private void InitClass() {
                this.columnfile_id = new global::System.Data.DataColumn("file_id", typeof(uint), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnfile_id);
                this.columnSSIF_file_Id = new global::System.Data.DataColumn("SSIF_file_Id", typeof(int), null, global::System.Data.MappingType.Hidden);
                base.Columns.Add(this.columnSSIF_file_Id);
            }

            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new Base_fileRow(builder);
            }

            protected override global::System.Type GetRowType() {
                return typeof(Base_fileRow);
            }
        }

        public partial class Dependent_fileDataTable : global::System.Data.DataTable {
            /// <summary>
            /// file_id and the hidden link to the owning SSIF_file row, as in Base_file.
            /// </summary>
            private global::System.Data.DataColumn columnfile_id;
            private global::System.Data.DataColumn columnSSIF_file_Id;

            public Dependent_fileDataTable() {
                this.TableName = "Dependent_file";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            public global::System.Data.DataColumn file_idColumn {
                get { return this.columnfile_id; }
            }

            public global::System.Data.DataColumn SSIF_file_IdColumn {
                get { return this.columnSSIF_file_Id; }
            }

            public int Count {
                get { return this.Rows.Count; }
            }

            public Dependent_fileRow this[int index] {
                get { return ((Dependent_fileRow)(this.Rows[index])); }
            }

            internal void InitVars() {
                this.columnfile_id = base.Columns["file_id"];
                this.columnSSIF_file_Id = base.Columns["SSIF_file_Id"];
            }

            /// <summary>
            /// Same columns as Base_file. These rows reach their SSIF_file through a relation of
            /// their own.
            /// </summary>
            private void InitClass() {
                this.columnfile_id = new global::System.Data.DataColumn("file_id", typeof(uint), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnfile_id);
                this.columnSSIF_file_Id = new global::System.Data.DataColumn("SSIF_file_Id", typeof(int), null, global::System.Data.MappingType.Hidden);
                base.Columns.Add(this.columnSSIF_file_Id);
            }

            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new Dependent_fileRow(builder);
            }

            protected override global::System.Type GetRowType() {
                return typeof(Dependent_fileRow);
            }
        }
    }
}
