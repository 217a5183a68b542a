/*
 * Gives typed access to the rows of an in-memory DataSet. Each nested row class saves its owning
 * typed table in a field when it is built, and then reads or writes columns through that table's
 * column objects rather than by column name. Rows are linked through named DataRelations: a child
 * reaches its parent through a property that calls GetParentRow or SetParentRow, and a parent
 * lists its children with a Get...Rows method that returns an empty array when the relation is not
 * defined. The links are metadata to metadata_extent, metadata_mirror to metadata_mirror_extent,
 * named_streams to named_stream, UID_mapping_data to UID_mapping_data_extent, and SSIF_info to
 * SSIF_file to Base_file and Dependent_file. Nullable columns come with Is...Null and Set...Null
 * methods, which test for or store DBNull.
 */
namespace UdfCore {
    
    
    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    public partial class udf_image : global::System.Data.DataSet {
        public partial class metadataRow : global::System.Data.DataRow {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public metadata_extentRow[] Getmetadata_extentRows() {
                // Looking up a DataRelationCollection by a string name gives null when no relation
                // has that name, so this branch returns an empty array and callers can loop over
                // the result without a null check. The name must match the one
                // metadata_extentRow.metadataRow uses in ParentRelations, or the parent-side and
                // child-side views of the link can disagree.
                if ((this.Table.ChildRelations["metadata_metadata_extent"] == null)) {
                    return new metadata_extentRow[0];
                }
                else {
                    // GetChildRows is typed as returning DataRow[], so the explicit cast succeeds
                    // only if the array it builds has metadata_extentRow as its element type. Any
                    // other element type throws InvalidCastException. The result is a new array
                    // each call, so changing it does not change the table.
                    return ((metadata_extentRow[])(this.GetChildRows(this.Table.ChildRelations["metadata_metadata_extent"])));
                }
            }
        }
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        public class metadata_extentRow : global::System.Data.DataRow {
            
            /// <summary>
            /// Saved once by the constructor and used by every column accessor below, so each
            /// lookup avoids a name search in the Columns collection.
            /// </summary>
            private metadata_extentDataTable tablemetadata_extent;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal metadata_extentRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                // Casting Table ties this row to a metadata_extentDataTable; if the builder
                // belongs to another kind of table, the cast throws InvalidCastException and no
                // row is made. The constructor is internal, so code outside this assembly cannot
                // build rows this way.
                this.tablemetadata_extent = ((metadata_extentDataTable)(this.Table));
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public uint LBN {
                set {
                    // Write-only. There is no getter, so reading LBN back means indexing the row
                    // with LBNColumn directly. The indexer converts the value to the column's
                    // DataType when it stores it.
                    this[this.tablemetadata_extent.LBNColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public uint extent_length {
                set {
                    // Also write-only, and written with the same pattern as LBN. The row keeps an
                    // LBN and an extent_length as two independent uint columns, and nothing here
                    // checks one against the other.
                    this[this.tablemetadata_extent.extent_lengthColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int metadata_Id {
                set {
                    // Write-only. The same column can be set to DBNull by Setmetadata_IdNull and
                    // tested by Ismetadata_IdNull, which together are the only way this class
                    // reports its state.
                    this[this.tablemetadata_extent.metadata_IdColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public metadataRow metadataRow {
                get {
                    // GetParentRow returns null when no metadata row is linked, and casting null
                    // to metadataRow gives null, so callers must check for it before using the
                    // parent.
                    return ((metadataRow)(this.GetParentRow(this.Table.ParentRelations["metadata_metadata_extent"])));
                }
                set {
                    // SetParentRow copies the parent's key values into this row's columns for the
                    // relation, so this property and a direct metadata_Id write change the same
                    // link from two sides.
                    this.SetParentRow(value, this.Table.ParentRelations["metadata_metadata_extent"]);
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool Ismetadata_IdNull() {
                // Because metadata_Id has no getter, this test is the only way to tell through
                // this class whether the row has a metadata link value.
                return this.IsNull(this.tablemetadata_extent.metadata_IdColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void Setmetadata_IdNull() {
                // Convert.DBNull is the same object as DBNull.Value. If the column does not allow
                // DBNull, the indexer throws NoNullAllowedException instead of clearing it.
                this[this.tablemetadata_extent.metadata_IdColumn] = global::System.Convert.DBNull;
            }
        }
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        public class metadata_mirrorRow : global::System.Data.DataRow {
            
            /// <summary>
            /// Set once in the constructor. The mirror tables repeat the shape of the metadata and
            /// metadata_extent pair, each with its own relation name.
            /// </summary>
            private metadata_mirrorDataTable tablemetadata_mirror;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal metadata_mirrorRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                // The same builder-and-cast pattern as the other rows. A row built for any other
                // table type fails here with InvalidCastException.
                this.tablemetadata_mirror = ((metadata_mirrorDataTable)(this.Table));
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public uint file_entry_LBN {
                set {
                    // Write-only uint column. No Is...Null method exists for it, so this class
                    // gives no way to clear it or to check whether it is empty.
                    this[this.tablemetadata_mirror.file_entry_LBNColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int metadata_mirror_Id {
                set {
                    // Holds this row's own id. The child relation
                    // "metadata_mirror_metadata_mirror_extent" is read through ChildRelations,
                    // separate from this setter.
                    this[this.tablemetadata_mirror.metadata_mirror_IdColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public metadata_mirror_extentRow[] Getmetadata_mirror_extentRows() {
                // A missing relation gives null from the name lookup, which turns into an empty
                // metadata_mirror_extentRow array rather than an exception.
                if ((this.Table.ChildRelations["metadata_mirror_metadata_mirror_extent"] == null)) {
                    return new metadata_mirror_extentRow[0];
                }
                else {
                    // As in the metadata case, the downcast of the DataRow[] from GetChildRows
                    // works only if the array's element type is metadata_mirror_extentRow.
                    return ((metadata_mirror_extentRow[])(this.GetChildRows(this.Table.ChildRelations["metadata_mirror_metadata_mirror_extent"])));
                }
            }
        }
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        public class metadata_mirror_extentRow : global::System.Data.DataRow {
            
            /// <summary>
            /// Cached typed table for the mirror extent rows; every setter and null test in this
            /// class goes through its column objects.
            /// </summary>
            private metadata_mirror_extentDataTable tablemetadata_mirror_extent;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal metadata_mirror_extentRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                this.tablemetadata_mirror_extent = ((metadata_mirror_extentDataTable)(this.Table));
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public uint LBN {
                set {
                    // Write-only. Reading the stored value needs the LBNColumn indexer, because
                    // the property offers no get.
                    this[this.tablemetadata_mirror_extent.LBNColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public uint extent_length {
                set {
                    // Write-only extent length, stored as uint, so negative values can't be given
                    // here.
                    this[this.tablemetadata_mirror_extent.extent_lengthColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int metadata_mirror_Id {
                set {
                    // Write-only link column to metadata_mirror. It can be cleared with
                    // Setmetadata_mirror_IdNull below.
                    this[this.tablemetadata_mirror_extent.metadata_mirror_IdColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public metadata_mirrorRow metadata_mirrorRow {
                get {
                    // Uses the relation named "metadata_mirror_metadata_mirror_extent", the same
                    // name metadata_mirrorRow uses for its child lookup. A row with no matching
                    // parent yields null.
                    return ((metadata_mirrorRow)(this.GetParentRow(this.Table.ParentRelations["metadata_mirror_metadata_mirror_extent"])));
                }
                set {
                    // Linking through SetParentRow writes the parent's key into this row's
                    // relation columns, matching what a direct metadata_mirror_Id write would
                    // store.
                    this.SetParentRow(value, this.Table.ParentRelations["metadata_mirror_metadata_mirror_extent"]);
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool Ismetadata_mirror_IdNull() {
                // True when metadata_mirror_Id holds DBNull. It is the only read this class offers
                // on that column.
                return this.IsNull(this.tablemetadata_mirror_extent.metadata_mirror_IdColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void Setmetadata_mirror_IdNull() {
                // Stores DBNull in the link column. It throws NoNullAllowedException if the column
                // forbids nulls.
                this[this.tablemetadata_mirror_extent.metadata_mirror_IdColumn] = global::System.Convert.DBNull;
            }
        }
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        public class named_streamsRow : global::System.Data.DataRow {
            
            /// <summary>
            /// Cached named_streamsDataTable; the single setter and the child lookup both depend on
            /// it.
            /// </summary>
            private named_streamsDataTable tablenamed_streams;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal named_streamsRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                // Rows made from a builder whose table is not a named_streamsDataTable fail this
                // cast.
                this.tablenamed_streams = ((named_streamsDataTable)(this.Table));
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int named_streams_Id {
                set {
                    // Write-only id of this group row. Its named_stream children are found through
                    // the "named_streams_named_stream" relation.
                    this[this.tablenamed_streams.named_streams_IdColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public named_streamRow[] Getnamed_streamRows() {
                // With no such relation defined, the method gives an empty named_streamRow array,
                // so a group with no relation and a group with no children look the same to
                // callers.
                if ((this.Table.ChildRelations["named_streams_named_stream"] == null)) {
                    return new named_streamRow[0];
                }
                else {
                    // The downcast from DataRow[] depends on GetChildRows building an array of
                    // named_streamRow. Each call gives a fresh array.
                    return ((named_streamRow[])(this.GetChildRows(this.Table.ChildRelations["named_streams_named_stream"])));
                }
            }
        }
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        public class named_streamRow : global::System.Data.DataRow {
            
            /// <summary>
            /// Cached typed table for single named-stream rows, used by every accessor below.
            /// </summary>
            private named_streamDataTable tablenamed_stream;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal named_streamRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                // Rows can be built only through a DataRowBuilder from inside this assembly,
                // because the constructor is internal.
                this.tablenamed_stream = ((named_streamDataTable)(this.Table));
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public uint file_id {
                set {
                    // Write-only uint. Unlike SSIF_fileRow.file_id, this one has no getter.
                    this[this.tablenamed_stream.file_idColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string file_name {
                get {
                    // Casts straight to string with no try/catch. If the column holds DBNull, the
                    // cast throws InvalidCastException, not the StrongTypingException that
                    // outputRow's getters raise. This class has no Isfile_nameNull, so callers
                    // can't check first through it.
                    return ((string)(this[this.tablenamed_stream.file_nameColumn]));
                }
                set {
                    // Storing null through the indexer is handled by the DataRow indexer, not
                    // here. This setter adds no check of its own.
                    this[this.tablenamed_stream.file_nameColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string file_path {
                get {
                    // Same direct cast as file_name. A DBNull value throws InvalidCastException
                    // when read.
                    return ((string)(this[this.tablenamed_stream.file_pathColumn]));
                }
                set {
                    // The path is stored in a separate column from file_name, and nothing here
                    // keeps the two consistent.
                    this[this.tablenamed_stream.file_pathColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public uint LBN {
                set {
                    // Write-only uint, using the same pattern as the LBN columns of the extent
                    // rows.
                    this[this.tablenamed_stream.LBNColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public uint extent_length {
                set {
                    // Write-only uint extent length that goes with LBN in this row.
                    this[this.tablenamed_stream.extent_lengthColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int named_streams_Id {
                set {
                    // Write-only link column to the parent named_streams row. It can be cleared
                    // with Setnamed_streams_IdNull.
                    this[this.tablenamed_stream.named_streams_IdColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public named_streamsRow named_streamsRow {
                get {
                    // Looks up the parent through "named_streams_named_stream", the relation used
                    // by named_streamsRow.Getnamed_streamRows. It returns null when the row has no
                    // parent.
                    return ((named_streamsRow)(this.GetParentRow(this.Table.ParentRelations["named_streams_named_stream"])));
                }
                set {
                    // SetParentRow copies the parent's key into this row's relation columns, so it
                    // and the named_streams_Id setter change the same link.
                    this.SetParentRow(value, this.Table.ParentRelations["named_streams_named_stream"]);
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool Isnamed_streams_IdNull() {
                // True when named_streams_Id holds DBNull, meaning the row carries no link value.
                return this.IsNull(this.tablenamed_stream.named_streams_IdColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void Setnamed_streams_IdNull() {
                // Writing DBNull throws NoNullAllowedException if the column has AllowDBNull set
                // to false.
                this[this.tablenamed_stream.named_streams_IdColumn] = global::System.Convert.DBNull;
            }
        }
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        public class compressed_fileRow : global::System.Data.DataRow {
            
            /// <summary>
            /// Cached compressed_fileDataTable, used by all three column accessors.
            /// </summary>
            private compressed_fileDataTable tablecompressed_file;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal compressed_fileRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                // The cast ties the row to compressed_fileDataTable; any other table type makes
                // construction throw.
                this.tablecompressed_file = ((compressed_fileDataTable)(this.Table));
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public uint LSNss {
                set {
                    // Write-only uint. LSNss and LSNse are two separate columns, and nothing here
                    // checks how they relate.
                    this[this.tablecompressed_file.LSNssColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public uint LSNse {
                set {
                    // Write-only uint, set independently of LSNss.
                    this[this.tablecompressed_file.LSNseColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string original_file_name {
                get {
                    // Casts straight to string. A DBNull value throws InvalidCastException, and
                    // this class has no null test for the column.
                    return ((string)(this[this.tablecompressed_file.original_file_nameColumn]));
                }
                set {
                    // No validation beyond what the DataRow indexer does when it converts and
                    // stores the value.
                    this[this.tablecompressed_file.original_file_nameColumn] = value;
                }
            }
        }
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        public class outputRow : global::System.Data.DataRow {
            
            /// <summary>
            /// Cached outputDataTable; it backs six string columns, each with a getter, setter,
            /// null test and null setter.
            /// </summary>
            private outputDataTable tableoutput;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal outputRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                // Rows must come from an outputDataTable builder, or this cast throws.
                this.tableoutput = ((outputDataTable)(this.Table));
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string Filename_Image {
                get {
                    // The cast fails with InvalidCastException when the column holds DBNull. The
                    // catch turns that into StrongTypingException with the original as its inner
                    // exception. For example, reading Filename_Image on a row where
                    // SetFilename_ImageNull was called throws StrongTypingException, so call
                    // IsFilename_ImageNull first.
                    try {
                        return ((string)(this[this.tableoutput.Filename_ImageColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        // The message names the column and table, and the caught exception is kept
                        // as InnerException.
                        throw new global::System.Data.StrongTypingException("The value for column \'Filename_Image\' in table \'output\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableoutput.Filename_ImageColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string Filename_Image0 {
                get {
                    try {
                        // Same guard as Filename_Image: a DBNull value comes out as
                        // StrongTypingException, not InvalidCastException.
                        return ((string)(this[this.tableoutput.Filename_Image0Column]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Filename_Image0\' in table \'output\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableoutput.Filename_Image0Column] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string Filename_Image1 {
                get {
                    try {
                        // Same wrapping for Filename_Image1. Test IsFilename_Image1Null before
                        // reading.
                        return ((string)(this[this.tableoutput.Filename_Image1Column]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Filename_Image1\' in table \'output\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableoutput.Filename_Image1Column] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string Filename_Image_digest {
                get {
                    try {
                        // Digest columns are separate strings from the filename columns. Setting a
                        // filename does not fill or clear its digest.
                        return ((string)(this[this.tableoutput.Filename_Image_digestColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Filename_Image_digest\' in table \'output\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableoutput.Filename_Image_digestColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string Filename_Image0_digest {
                get {
                    try {
                        // Same DBNull-to-StrongTypingException wrapping for the second digest
                        // column.
                        return ((string)(this[this.tableoutput.Filename_Image0_digestColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Filename_Image0_digest\' in table \'output\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableoutput.Filename_Image0_digestColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string Filename_Image1_digest {
                get {
                    try {
                        // Same wrapping for the third digest column. All six getters in this class
                        // follow this one pattern.
                        return ((string)(this[this.tableoutput.Filename_Image1_digestColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Filename_Image1_digest\' in table \'output\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableoutput.Filename_Image1_digestColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsFilename_ImageNull() {
                // Returns true when Filename_Image holds DBNull, which is exactly when the getter
                // would throw StrongTypingException.
                return this.IsNull(this.tableoutput.Filename_ImageColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetFilename_ImageNull() {
                // Clearing sets DBNull; afterwards IsFilename_ImageNull returns true and the
                // Filename_Image getter throws.
                this[this.tableoutput.Filename_ImageColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsFilename_Image0Null() {
                // Guard for Filename_Image0's getter.
                return this.IsNull(this.tableoutput.Filename_Image0Column);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetFilename_Image0Null() {
                // Clears Filename_Image0 only; the matching digest column keeps its value.
                this[this.tableoutput.Filename_Image0Column] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsFilename_Image1Null() {
                // Guard for Filename_Image1's getter.
                return this.IsNull(this.tableoutput.Filename_Image1Column);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetFilename_Image1Null() {
                // Clears Filename_Image1 only; Filename_Image1_digest is unaffected.
                this[this.tableoutput.Filename_Image1Column] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsFilename_Image_digestNull() {
                // Guard for Filename_Image_digest's getter.
                return this.IsNull(this.tableoutput.Filename_Image_digestColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetFilename_Image_digestNull() {
                // Clears the digest column alone.
                this[this.tableoutput.Filename_Image_digestColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsFilename_Image0_digestNull() {
                // Guard for Filename_Image0_digest's getter.
                return this.IsNull(this.tableoutput.Filename_Image0_digestColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetFilename_Image0_digestNull() {
                // Clears Filename_Image0_digest alone.
                this[this.tableoutput.Filename_Image0_digestColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsFilename_Image1_digestNull() {
                // Guard for Filename_Image1_digest's getter.
                return this.IsNull(this.tableoutput.Filename_Image1_digestColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetFilename_Image1_digestNull() {
                // Clears Filename_Image1_digest alone. It throws NoNullAllowedException if the
                // column forbids nulls.
                this[this.tableoutput.Filename_Image1_digestColumn] = global::System.Convert.DBNull;
            }
        }
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        public class alloc_logRow : global::System.Data.DataRow {
            
            /// <summary>
            /// Cached alloc_logDataTable for the three length setters.
            /// </summary>
            private alloc_logDataTable tablealloc_log;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal alloc_logRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                // Construction fails with InvalidCastException if the table is not an
                // alloc_logDataTable.
                this.tablealloc_log = ((alloc_logDataTable)(this.Table));
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public uint logical_volume_length {
                set {
                    // Write-only uint. This class has no getters and no null methods, so through
                    // it the lengths can only be written, never read or cleared.
                    this[this.tablealloc_log.logical_volume_lengthColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public uint metadata_file_length {
                set {
                    // Write-only, stored independently of the other two lengths.
                    this[this.tablealloc_log.metadata_file_lengthColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public uint unallocated_space_bitmap_length {
                set {
                    // Write-only uint. The three lengths are never combined or checked against
                    // each other here.
                    this[this.tablealloc_log.unallocated_space_bitmap_lengthColumn] = value;
                }
            }
        }
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        public class Common_dataRow : global::System.Data.DataRow {
            
            /// <summary>
            /// Cached Common_dataDataTable for the single date-time column.
            /// </summary>
            private Common_dataDataTable tableCommon_data;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal Common_dataRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                // Ties the row to Common_dataDataTable; any other table type throws here.
                this.tableCommon_data = ((Common_dataDataTable)(this.Table));
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public System.DateTime Common_date_time {
                set {
                    // Write-only. The DateTime is boxed into the column as given, and its Kind is
                    // not changed here.
                    this[this.tableCommon_data.Common_date_timeColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsCommon_date_timeNull() {
                // True when Common_date_time holds DBNull. With no getter, this is the only read
                // available.
                return this.IsNull(this.tableCommon_data.Common_date_timeColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetCommon_date_timeNull() {
                // Clears the date-time column to DBNull.
                this[this.tableCommon_data.Common_date_timeColumn] = global::System.Convert.DBNull;
            }
        }
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        public class UID_mapping_dataRow : global::System.Data.DataRow {
            
            /// <summary>
            /// Cached UID_mapping_dataDataTable used by the setter.
            /// </summary>
            private UID_mapping_dataDataTable tableUID_mapping_data;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal UID_mapping_dataRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                // Rows from any other table type fail this cast.
                this.tableUID_mapping_data = ((UID_mapping_dataDataTable)(this.Table));
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int UID_mapping_data_Id {
                set {
                    // Write-only id of this row. Its extent children are found through
                    // "UID_mapping_data_UID_mapping_data_extent".
                    this[this.tableUID_mapping_data.UID_mapping_data_IdColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public UID_mapping_data_extentRow[] GetUID_mapping_data_extentRows() {
                // A relation name that is not defined gives null from the lookup, and the method
                // then returns an empty array.
                if ((this.Table.ChildRelations["UID_mapping_data_UID_mapping_data_extent"] == null)) {
                    return new UID_mapping_data_extentRow[0];
                }
                else {
                    // The downcast works only if GetChildRows builds an array whose element type
                    // is UID_mapping_data_extentRow.
                    return ((UID_mapping_data_extentRow[])(this.GetChildRows(this.Table.ChildRelations["UID_mapping_data_UID_mapping_data_extent"])));
                }
            }
        }
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        public class UID_mapping_data_extentRow : global::System.Data.DataRow {
            
            /// <summary>
            /// Cached typed table behind every accessor of this extent row.
            /// </summary>
            private UID_mapping_data_extentDataTable tableUID_mapping_data_extent;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal UID_mapping_data_extentRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                // The same builder-and-cast construction used throughout this file.
                this.tableUID_mapping_data_extent = ((UID_mapping_data_extentDataTable)(this.Table));
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public uint LBN {
                set {
                    // Write-only start value of the extent.
                    this[this.tableUID_mapping_data_extent.LBNColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public uint extent_length {
                set {
                    // Write-only length that goes with LBN.
                    this[this.tableUID_mapping_data_extent.extent_lengthColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int UID_mapping_data_Id {
                set {
                    // Write-only link column to UID_mapping_data. It can be cleared with
                    // SetUID_mapping_data_IdNull.
                    this[this.tableUID_mapping_data_extent.UID_mapping_data_IdColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public UID_mapping_dataRow UID_mapping_dataRow {
                get {
                    // Reads the parent through the same relation name that UID_mapping_dataRow
                    // uses for its children. It returns null when there is no parent.
                    return ((UID_mapping_dataRow)(this.GetParentRow(this.Table.ParentRelations["UID_mapping_data_UID_mapping_data_extent"])));
                }
                set {
                    // SetParentRow copies the parent's key into this row's relation columns,
                    // changing the same link as the UID_mapping_data_Id setter.
                    this.SetParentRow(value, this.Table.ParentRelations["UID_mapping_data_UID_mapping_data_extent"]);
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsUID_mapping_data_IdNull() {
                // True when the link column holds DBNull.
                return this.IsNull(this.tableUID_mapping_data_extent.UID_mapping_data_IdColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetUID_mapping_data_IdNull() {
                // Throws NoNullAllowedException if the link column forbids nulls.
                this[this.tableUID_mapping_data_extent.UID_mapping_data_IdColumn] = global::System.Convert.DBNull;
            }
        }

        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        public class SSIF_infoRow : global::System.Data.DataRow {
            
            /// <summary>
            /// Cached SSIF_infoDataTable, the top table of the three-level SSIF chain.
            /// </summary>
            private SSIF_infoDataTable tableSSIF_info;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal SSIF_infoRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                // Construction fails if the builder's table is not an SSIF_infoDataTable.
                this.tableSSIF_info = ((SSIF_infoDataTable)(this.Table));
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int SSIF_info_Id {
                set {
                    // Write-only id of this row. SSIF_file children are found through
                    // "SSIF_info_SSIF_file".
                    this[this.tableSSIF_info.SSIF_info_IdColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public SSIF_fileRow[] GetSSIF_fileRows() {
                // Returns an empty array when "SSIF_info_SSIF_file" is not defined.
                if ((this.Table.ChildRelations["SSIF_info_SSIF_file"] == null)) {
                    return new SSIF_fileRow[0];
                }
                else {
                    // The downcast requires the array from GetChildRows to have SSIF_fileRow as
                    // its element type.
                    return ((SSIF_fileRow[])(this.GetChildRows(this.Table.ChildRelations["SSIF_info_SSIF_file"])));
                }
            }
        }
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        public class SSIF_fileRow : global::System.Data.DataRow {
            
            /// <summary>
            /// Cached SSIF_fileDataTable. This row sits in the middle of the chain, with a parent
            /// SSIF_info row and two kinds of child rows.
            /// </summary>
            private SSIF_fileDataTable tableSSIF_file;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal SSIF_fileRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                // The same cast-on-construction pattern as the other rows.
                this.tableSSIF_file = ((SSIF_fileDataTable)(this.Table));
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public uint file_id {
                // Unboxing with (uint) works only when the stored object is a boxed uint. DBNull,
                // or a value of any other boxed type, throws InvalidCastException.
                get { return ((uint)(this[this.tableSSIF_file.file_idColumn])); }
                set {
                    // The indexer converts the value to the column's DataType when storing it, so
                    // the getter above unboxes cleanly only if that type is UInt32.
                    this[this.tableSSIF_file.file_idColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int SSIF_file_Id {
                set {
                    // Write-only id of this row, separate from the SSIF_info_Id link column below.
                    this[this.tableSSIF_file.SSIF_file_IdColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int SSIF_info_Id {
                set {
                    // Write-only link to the parent SSIF_info row. It can be cleared with
                    // SetSSIF_info_IdNull.
                    this[this.tableSSIF_file.SSIF_info_IdColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public SSIF_infoRow SSIF_infoRow {
                get {
                    // Uses "SSIF_info_SSIF_file", the same relation name
                    // SSIF_infoRow.GetSSIF_fileRows uses, and returns null when there is no
                    // parent.
                    return ((SSIF_infoRow)(this.GetParentRow(this.Table.ParentRelations["SSIF_info_SSIF_file"])));
                }
                set {
                    // SetParentRow writes the parent's key into this row's relation columns.
                    this.SetParentRow(value, this.Table.ParentRelations["SSIF_info_SSIF_file"]);
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsSSIF_info_IdNull() {
                // True when SSIF_info_Id holds DBNull.
                return this.IsNull(this.tableSSIF_file.SSIF_info_IdColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetSSIF_info_IdNull() {
                // Stores DBNull in the link column to SSIF_info.
                this[this.tableSSIF_file.SSIF_info_IdColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public Base_fileRow[] GetBase_fileRows() {
                // Base_file children come through "SSIF_file_Base_file". If it is missing, an
                // empty array is returned.
                if ((this.Table.ChildRelations["SSIF_file_Base_file"] == null)) {
                    return new Base_fileRow[0];
                }
                else {
                    return ((Base_fileRow[])(this.GetChildRows(this.Table.ChildRelations["SSIF_file_Base_file"])));
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public Dependent_fileRow[] GetDependent_fileRows() {
                // Dependent_file children come through their own relation,
                // "SSIF_file_Dependent_file", so the two child lists are fetched separately and
                // never merged.
                if ((this.Table.ChildRelations["SSIF_file_Dependent_file"] == null)) {
                    return new Dependent_fileRow[0];
                }
                else {
                    // The downcast to Dependent_fileRow[] depends on the element type of the array
                    // that GetChildRows builds.
                    return ((Dependent_fileRow[])(this.GetChildRows(this.Table.ChildRelations["SSIF_file_Dependent_file"])));
                }
            }
        }
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        public class Base_fileRow : global::System.Data.DataRow {
            
            /// <summary>
            /// Cached Base_fileDataTable behind every accessor of this row.
            /// </summary>
            private Base_fileDataTable tableBase_file;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal Base_fileRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                // Ties the row to Base_fileDataTable; any other table type throws.
                this.tableBase_file = ((Base_fileDataTable)(this.Table));
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public uint file_id {
                // Direct unboxing: DBNull, or a value that is not a boxed uint, throws
                // InvalidCastException.
                get { return ((uint)(this[this.tableBase_file.file_idColumn])); }
                set {
                    this[this.tableBase_file.file_idColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int SSIF_file_Id {
                set {
                    // Write-only link column to the parent SSIF_file row.
                    this[this.tableBase_file.SSIF_file_IdColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public SSIF_fileRow SSIF_fileRow {
                get {
                    // Uses "SSIF_file_Base_file", matching SSIF_fileRow.GetBase_fileRows, and
                    // returns null when there is no parent.
                    return ((SSIF_fileRow)(this.GetParentRow(this.Table.ParentRelations["SSIF_file_Base_file"])));
                }
                set {
                    // SetParentRow copies the parent SSIF_file's key into this row's relation
                    // columns.
                    this.SetParentRow(value, this.Table.ParentRelations["SSIF_file_Base_file"]);
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsSSIF_file_IdNull() {
                // True when the link to SSIF_file holds DBNull.
                return this.IsNull(this.tableBase_file.SSIF_file_IdColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetSSIF_file_IdNull() {
                // Clears the link column. It throws NoNullAllowedException if the column forbids
                // nulls.
                this[this.tableBase_file.SSIF_file_IdColumn] = global::System.Convert.DBNull;
            }
        }
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        public partial class Dependent_fileRow : global::System.Data.DataRow {
            
            /// <summary>
            /// Cached Dependent_fileDataTable. The accessors match Base_fileRow's but use the
            /// "SSIF_file_Dependent_file" relation.
            /// </summary>
            private Dependent_fileDataTable tableDependent_file;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal Dependent_fileRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                // Construction fails if the builder's table is not a Dependent_fileDataTable.
                this.tableDependent_file = ((Dependent_fileDataTable)(this.Table));
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public uint file_id {
                // Unboxes directly, so DBNull or any non-uint value throws InvalidCastException.
                get { return ((uint)(this[this.tableDependent_file.file_idColumn])); }
                set {
                    this[this.tableDependent_file.file_idColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int SSIF_file_Id {
                set {
                    // Write-only link column to the parent SSIF_file row.
                    this[this.tableDependent_file.SSIF_file_IdColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public SSIF_fileRow SSIF_fileRow {
                get {
                    // Returns null when the row has no SSIF_file parent through
                    // "SSIF_file_Dependent_file".
                    return ((SSIF_fileRow)(this.GetParentRow(this.Table.ParentRelations["SSIF_file_Dependent_file"])));
                }
                set {
                    // SetParentRow copies the parent's key into this row's relation columns.
                    this.SetParentRow(value, this.Table.ParentRelations["SSIF_file_Dependent_file"]);
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsSSIF_file_IdNull() {
                // This class offers the null test only. Unlike Base_fileRow, it has no
                // SetSSIF_file_IdNull.
                return this.IsNull(this.tableDependent_file.SSIF_file_IdColumn);
            }
        }
    }
}

#pragma warning restore 1591
