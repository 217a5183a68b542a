namespace UdfCore {
    
    
    public partial class udf_image : global::System.Data.DataSet {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        internal void InitVars([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)] bool initTable) {
            if (true) {
                tablevolume = ((volumeDataTable)(base.Tables["volume"]));
                if (((initTable == true) 
                            && (tablevolume != null))) {
                    tablevolume.InitVars();
                }
            }
            if (true) {
                tablelayer_break_point = ((layer_break_pointDataTable)(base.Tables["layer_break_point"]));
                if (((initTable == true) 
                            && (tablelayer_break_point != null))) {
                    tablelayer_break_point.InitVars();
                }
            }
            if (true) {
                tablepartition = ((partitionDataTable)(base.Tables["partition"]));
                if (((initTable == true) 
                            && (tablepartition != null))) {
                    tablepartition.InitVars();
                }
            }
            if (true) {
                tableidentifier = ((identifierDataTable)(base.Tables["identifier"]));
                if (((initTable == true) 
                            && (tableidentifier != null))) {
                    tableidentifier.InitVars();
                }
            }
            if (true) {
                tablelogical_dir_struct = ((logical_dir_structDataTable)(base.Tables["logical_dir_struct"]));
                if (((initTable == true) 
                            && (tablelogical_dir_struct != null))) {
                    tablelogical_dir_struct.InitVars();
                }
            }
            if (true) {
                tabledirectory = ((directoryDataTable)(base.Tables["directory"]));
                if (((initTable == true) 
                            && (tabledirectory != null))) {
                    tabledirectory.InitVars();
                }
            }
            if (true) {
                tablefile_entry = ((file_entryDataTable)(base.Tables["file_entry"]));
                if (((initTable == true) 
                            && (tablefile_entry != null))) {
                    tablefile_entry.InitVars();
                }
            }
            if (true) {
                tableFile_attributes = ((File_attributesDataTable)(base.Tables["File_attributes"]));
                if (((initTable == true) 
                            && (tableFile_attributes != null))) {
                    tableFile_attributes.InitVars();
                }
            }
            if (true) {
                tablephysical_dir_struct = ((physical_dir_structDataTable)(base.Tables["physical_dir_struct"]));
                if (((initTable == true) 
                            && (tablephysical_dir_struct != null))) {
                    tablephysical_dir_struct.InitVars();
                }
            }
            if (true) {
                tablefile = ((fileDataTable)(base.Tables["file"]));
                if (((initTable == true) 
                            && (tablefile != null))) {
                    tablefile.InitVars();
                }
            }
            if (true) {
                tablefile_extent = ((file_extentDataTable)(base.Tables["file_extent"]));
                if (((initTable == true) 
                            && (tablefile_extent != null))) {
                    tablefile_extent.InitVars();
                }
            }
            if (true) {
                tableunallocated_space_bitmap = ((unallocated_space_bitmapDataTable)(base.Tables["unallocated_space_bitmap"]));
                if (((initTable == true) 
                            && (tableunallocated_space_bitmap != null))) {
                    tableunallocated_space_bitmap.InitVars();
                }
            }
            if (true) {
                tablemetadata = ((metadataDataTable)(base.Tables["metadata"]));
                if (((initTable == true) 
                            && (tablemetadata != null))) {
                    tablemetadata.InitVars();
                }
            }
            if (true) {
                tablemetadata_extent = ((metadata_extentDataTable)(base.Tables["metadata_extent"]));
                if (((initTable == true) 
                            && (tablemetadata_extent != null))) {
                    tablemetadata_extent.InitVars();
                }
            }
            if (true) {
                tablemetadata_mirror = ((metadata_mirrorDataTable)(base.Tables["metadata_mirror"]));
                if (((initTable == true) 
                            && (tablemetadata_mirror != null))) {
                    tablemetadata_mirror.InitVars();
                }
            }
            if (true) {
                tablemetadata_mirror_extent = ((metadata_mirror_extentDataTable)(base.Tables["metadata_mirror_extent"]));
                if (((initTable == true) 
                            && (tablemetadata_mirror_extent != null))) {
                    tablemetadata_mirror_extent.InitVars();
                }
            }
            if (true) {
                tablenamed_streams = ((named_streamsDataTable)(base.Tables["named_streams"]));
                if (((initTable == true) 
                            && (tablenamed_streams != null))) {
                    tablenamed_streams.InitVars();
                }
            }
            if (true) {
                tablenamed_stream = ((named_streamDataTable)(base.Tables["named_stream"]));
                if (((initTable == true) 
                            && (tablenamed_stream != null))) {
                    tablenamed_stream.InitVars();
                }
            }
            if (true) {
                tablecompressed_file = ((compressed_fileDataTable)(base.Tables["compressed_file"]));
                if (((initTable == true) 
                            && (tablecompressed_file != null))) {
                    tablecompressed_file.InitVars();
                }
            }
            if (true) {
                tableoutput = ((outputDataTable)(base.Tables["output"]));
                if (((initTable == true) 
                            && (tableoutput != null))) {
                    tableoutput.InitVars();
                }
            }
            if (true) {
                tablealloc_log = ((alloc_logDataTable)(base.Tables["alloc_log"]));
                if (((initTable == true) 
                            && (tablealloc_log != null))) {
                    tablealloc_log.InitVars();
                }
            }
            if (true) {
                tableCommon_data = ((Common_dataDataTable)(base.Tables["Common_data"]));
                if (((initTable == true) 
                            && (tableCommon_data != null))) {
                    tableCommon_data.InitVars();
                }
            }
            if (true) {
                tableUID_mapping_data = ((UID_mapping_dataDataTable)(base.Tables["UID_mapping_data"]));
                if (((initTable == true) 
                            && (tableUID_mapping_data != null))) {
                    tableUID_mapping_data.InitVars();
                }
            }
            if (true) {
                tableUID_mapping_data_extent = ((UID_mapping_data_extentDataTable)(base.Tables["UID_mapping_data_extent"]));
                if (((initTable == true) 
                            && (tableUID_mapping_data_extent != null))) {
                    tableUID_mapping_data_extent.InitVars();
                }
            }
            if (true) {
                tableSSIF_info = ((SSIF_infoDataTable)(base.Tables["SSIF_info"]));
                if (((initTable == true) 
                            && (tableSSIF_info != null))) {
                    tableSSIF_info.InitVars();
                }
            }
            if (true) {
                tableSSIF_file = ((SSIF_fileDataTable)(base.Tables["SSIF_file"]));
                if (((initTable == true) 
                            && (tableSSIF_file != null))) {
                    tableSSIF_file.InitVars();
                }
            }
            if (true) {
                tableBase_file = ((Base_fileDataTable)(base.Tables["Base_file"]));
                if (((initTable == true) 
                            && (tableBase_file != null))) {
                    tableBase_file.InitVars();
                }
            }
            if (true) {
                tableDependent_file = ((Dependent_fileDataTable)(base.Tables["Dependent_file"]));
                if (((initTable == true) 
                            && (tableDependent_file != null))) {
                    tableDependent_file.InitVars();
                }
            }
            this.relationlogical_dir_struct_directory = this.Relations["logical_dir_struct_directory"];
            this.relationdirectory_file_entry = this.Relations["directory_file_entry"];
            this.relationfile_entry_File_attributes = this.Relations["file_entry_File_attributes"];
            this.relationphysical_dir_struct_file = this.Relations["physical_dir_struct_file"];
            this.relationfile_file_extent = this.Relations["file_file_extent"];
            this.relationmetadata_metadata_extent = this.Relations["metadata_metadata_extent"];
            this.relationmetadata_mirror_metadata_mirror_extent = this.Relations["metadata_mirror_metadata_mirror_extent"];
            this.relationnamed_streams_named_stream = this.Relations["named_streams_named_stream"];
            this.relationUID_mapping_data_UID_mapping_data_extent = this.Relations["UID_mapping_data_UID_mapping_data_extent"];
            this.relationSSIF_info_SSIF_file = this.Relations["SSIF_info_SSIF_file"];
            this.relationSSIF_file_Base_file = this.Relations["SSIF_file_Base_file"];
            this.relationSSIF_file_Dependent_file = this.Relations["SSIF_file_Dependent_file"];
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        internal void InitVars() {
            this.InitVars(true);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        private void InitClass() {
            this.DataSetName = "udf_image";
            this.Prefix = "";
            this.Namespace = "http://tempuri.org/XMLSchema.xsd";
            this.EnforceConstraints = true;
            this.SchemaSerializationMode = global::System.Data.SchemaSerializationMode.IncludeSchema;
            this.tablevolume = new volumeDataTable();
            base.Tables.Add(this.tablevolume);
            this.tablelayer_break_point = new layer_break_pointDataTable();
            base.Tables.Add(this.tablelayer_break_point);
            this.tablepartition = new partitionDataTable();
            base.Tables.Add(this.tablepartition);
            this.tableidentifier = new identifierDataTable();
            base.Tables.Add(this.tableidentifier);
            this.tablelogical_dir_struct = new logical_dir_structDataTable();
            base.Tables.Add(this.tablelogical_dir_struct);
            this.tabledirectory = new directoryDataTable();
            base.Tables.Add(this.tabledirectory);
            this.tablefile_entry = new file_entryDataTable();
            base.Tables.Add(this.tablefile_entry);
            this.tableFile_attributes = new File_attributesDataTable();
            base.Tables.Add(this.tableFile_attributes);
            this.tablephysical_dir_struct = new physical_dir_structDataTable();
            base.Tables.Add(this.tablephysical_dir_struct);
            this.tablefile = new fileDataTable();
            base.Tables.Add(this.tablefile);
            this.tablefile_extent = new file_extentDataTable();
            base.Tables.Add(this.tablefile_extent);
            this.tableunallocated_space_bitmap = new unallocated_space_bitmapDataTable();
            base.Tables.Add(this.tableunallocated_space_bitmap);
            this.tablemetadata = new metadataDataTable();
            base.Tables.Add(this.tablemetadata);
            this.tablemetadata_extent = new metadata_extentDataTable();
            base.Tables.Add(this.tablemetadata_extent);
            this.tablemetadata_mirror = new metadata_mirrorDataTable();
            base.Tables.Add(this.tablemetadata_mirror);
            this.tablemetadata_mirror_extent = new metadata_mirror_extentDataTable();
            base.Tables.Add(this.tablemetadata_mirror_extent);
            this.tablenamed_streams = new named_streamsDataTable();
            base.Tables.Add(this.tablenamed_streams);
            this.tablenamed_stream = new named_streamDataTable();
            base.Tables.Add(this.tablenamed_stream);
            this.tablecompressed_file = new compressed_fileDataTable();
            base.Tables.Add(this.tablecompressed_file);
            this.tableoutput = new outputDataTable();
            base.Tables.Add(this.tableoutput);
            this.tablealloc_log = new alloc_logDataTable();
            base.Tables.Add(this.tablealloc_log);
            this.tableCommon_data = new Common_dataDataTable();
            base.Tables.Add(this.tableCommon_data);
            this.tableUID_mapping_data = new UID_mapping_dataDataTable();
            base.Tables.Add(this.tableUID_mapping_data);
            this.tableUID_mapping_data_extent = new UID_mapping_data_extentDataTable();
            base.Tables.Add(this.tableUID_mapping_data_extent);
            this.tableSSIF_info = new SSIF_infoDataTable();
            base.Tables.Add(this.tableSSIF_info);
            this.tableSSIF_file = new SSIF_fileDataTable();
            base.Tables.Add(this.tableSSIF_file);
            this.tableBase_file = new Base_fileDataTable();
            base.Tables.Add(this.tableBase_file);
            this.tableDependent_file = new Dependent_fileDataTable();
            base.Tables.Add(this.tableDependent_file);
            global::System.Data.ForeignKeyConstraint fkc;
            fkc = new global::System.Data.ForeignKeyConstraint("logical_dir_struct_directory", new global::System.Data.DataColumn[] {
                        this.tablelogical_dir_struct.logical_dir_struct_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tabledirectory.logical_dir_struct_IdColumn});
            this.tabledirectory.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("directory_file_entry", new global::System.Data.DataColumn[] {
                        this.tabledirectory.directory_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tablefile_entry.directory_IdColumn});
            this.tablefile_entry.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("file_entry_File_attributes", new global::System.Data.DataColumn[] {
                        this.tablefile_entry.file_entry_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableFile_attributes.file_entry_IdColumn});
            this.tableFile_attributes.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("physical_dir_struct_file", new global::System.Data.DataColumn[] {
                        this.tablephysical_dir_struct.physical_dir_struct_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tablefile.physical_dir_struct_IdColumn});
            this.tablefile.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("file_file_extent", new global::System.Data.DataColumn[] {
                        this.tablefile.file_Id_0Column}, new global::System.Data.DataColumn[] {
                        this.tablefile_extent.file_Id_0Column});
            this.tablefile_extent.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("metadata_metadata_extent", new global::System.Data.DataColumn[] {
                        this.tablemetadata.metadata_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tablemetadata_extent.metadata_IdColumn});
            this.tablemetadata_extent.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("metadata_mirror_metadata_mirror_extent", new global::System.Data.DataColumn[] {
                        this.tablemetadata_mirror.metadata_mirror_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tablemetadata_mirror_extent.metadata_mirror_IdColumn});
            this.tablemetadata_mirror_extent.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("named_streams_named_stream", new global::System.Data.DataColumn[] {
                        this.tablenamed_streams.named_streams_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tablenamed_stream.named_streams_IdColumn});
            this.tablenamed_stream.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("UID_mapping_data_UID_mapping_data_extent", new global::System.Data.DataColumn[] {
                        this.tableUID_mapping_data.UID_mapping_data_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableUID_mapping_data_extent.UID_mapping_data_IdColumn});
            this.tableUID_mapping_data_extent.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("SSIF_info_SSIF_file", new global::System.Data.DataColumn[] {
                        this.tableSSIF_info.SSIF_info_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableSSIF_file.SSIF_info_IdColumn});
            this.tableSSIF_file.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("SSIF_file_Base_file", new global::System.Data.DataColumn[] {
                        this.tableSSIF_file.SSIF_file_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableBase_file.SSIF_file_IdColumn});
            this.tableBase_file.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("SSIF_file_Dependent_file", new global::System.Data.DataColumn[] {
                        this.tableSSIF_file.SSIF_file_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableDependent_file.SSIF_file_IdColumn});
            this.tableDependent_file.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            this.relationlogical_dir_struct_directory = new global::System.Data.DataRelation("logical_dir_struct_directory", new global::System.Data.DataColumn[] {
                        this.tablelogical_dir_struct.logical_dir_struct_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tabledirectory.logical_dir_struct_IdColumn}, false);
            this.relationlogical_dir_struct_directory.Nested = true;
            this.Relations.Add(this.relationlogical_dir_struct_directory);
            this.relationdirectory_file_entry = new global::System.Data.DataRelation("directory_file_entry", new global::System.Data.DataColumn[] {
                        this.tabledirectory.directory_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tablefile_entry.directory_IdColumn}, false);
            this.relationdirectory_file_entry.Nested = true;
            this.Relations.Add(this.relationdirectory_file_entry);
            this.relationfile_entry_File_attributes = new global::System.Data.DataRelation("file_entry_File_attributes", new global::System.Data.DataColumn[] {
                        this.tablefile_entry.file_entry_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableFile_attributes.file_entry_IdColumn}, false);
            this.relationfile_entry_File_attributes.Nested = true;
            this.Relations.Add(this.relationfile_entry_File_attributes);
            this.relationphysical_dir_struct_file = new global::System.Data.DataRelation("physical_dir_struct_file", new global::System.Data.DataColumn[] {
                        this.tablephysical_dir_struct.physical_dir_struct_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tablefile.physical_dir_struct_IdColumn}, false);
            this.relationphysical_dir_struct_file.Nested = true;
            this.Relations.Add(this.relationphysical_dir_struct_file);
            this.relationfile_file_extent = new global::System.Data.DataRelation("file_file_extent", new global::System.Data.DataColumn[] {
                        this.tablefile.file_Id_0Column}, new global::System.Data.DataColumn[] {
                        this.tablefile_extent.file_Id_0Column}, false);
            this.relationfile_file_extent.Nested = true;
            this.Relations.Add(this.relationfile_file_extent);
            this.relationmetadata_metadata_extent = new global::System.Data.DataRelation("metadata_metadata_extent", new global::System.Data.DataColumn[] {
                        this.tablemetadata.metadata_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tablemetadata_extent.metadata_IdColumn}, false);
            this.relationmetadata_metadata_extent.Nested = true;
            this.Relations.Add(this.relationmetadata_metadata_extent);
            this.relationmetadata_mirror_metadata_mirror_extent = new global::System.Data.DataRelation("metadata_mirror_metadata_mirror_extent", new global::System.Data.DataColumn[] {
                        this.tablemetadata_mirror.metadata_mirror_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tablemetadata_mirror_extent.metadata_mirror_IdColumn}, false);
            this.relationmetadata_mirror_metadata_mirror_extent.Nested = true;
            this.Relations.Add(this.relationmetadata_mirror_metadata_mirror_extent);
            this.relationnamed_streams_named_stream = new global::System.Data.DataRelation("named_streams_named_stream", new global::System.Data.DataColumn[] {
                        this.tablenamed_streams.named_streams_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tablenamed_stream.named_streams_IdColumn}, false);
            this.relationnamed_streams_named_stream.Nested = true;
            this.Relations.Add(this.relationnamed_streams_named_stream);
            this.relationUID_mapping_data_UID_mapping_data_extent = new global::System.Data.DataRelation("UID_mapping_data_UID_mapping_data_extent", new global::System.Data.DataColumn[] {
                        this.tableUID_mapping_data.UID_mapping_data_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableUID_mapping_data_extent.UID_mapping_data_IdColumn}, false);
            this.relationUID_mapping_data_UID_mapping_data_extent.Nested = true;
            this.Relations.Add(this.relationUID_mapping_data_UID_mapping_data_extent);
            this.relationSSIF_info_SSIF_file = new global::System.Data.DataRelation("SSIF_info_SSIF_file", new global::System.Data.DataColumn[] {
                        this.tableSSIF_info.SSIF_info_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableSSIF_file.SSIF_info_IdColumn}, false);
            this.relationSSIF_info_SSIF_file.Nested = true;
            this.Relations.Add(this.relationSSIF_info_SSIF_file);
            this.relationSSIF_file_Base_file = new global::System.Data.DataRelation("SSIF_file_Base_file", new global::System.Data.DataColumn[] {
                        this.tableSSIF_file.SSIF_file_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableBase_file.SSIF_file_IdColumn}, false);
            this.relationSSIF_file_Base_file.Nested = true;
            this.Relations.Add(this.relationSSIF_file_Base_file);
            this.relationSSIF_file_Dependent_file = new global::System.Data.DataRelation("SSIF_file_Dependent_file", new global::System.Data.DataColumn[] {
                        this.tableSSIF_file.SSIF_file_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableDependent_file.SSIF_file_IdColumn}, false);
            this.relationSSIF_file_Dependent_file.Nested = true;
            this.Relations.Add(this.relationSSIF_file_Dependent_file);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
        private bool ShouldSerializevolume() {
            return false;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
        private bool ShouldSerializelayer_break_point() {
            return false;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
        private bool ShouldSerializepartition() {
            return false;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
        private bool ShouldSerializeidentifier() {
            return false;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
        private bool ShouldSerializelogical_dir_struct() {
            return false;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
        private bool ShouldSerializedirectory() {
            return false;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
        private bool ShouldSerializefile_entry() {
            return false;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
        private bool ShouldSerializeFile_attributes() {
            return false;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
        private bool ShouldSerializephysical_dir_struct() {
            return false;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
        private bool ShouldSerializefile() {
            return false;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
        private bool ShouldSerializefile_extent() {
            return false;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
        private bool ShouldSerializeunallocated_space_bitmap() {
            return false;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
        private bool ShouldSerializemetadata() {
            return false;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
        private bool ShouldSerializemetadata_extent() {
            return false;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
        private bool ShouldSerializemetadata_mirror() {
            return false;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
        private bool ShouldSerializemetadata_mirror_extent() {
            return false;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
        private bool ShouldSerializenamed_streams() {
            return false;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
        private bool ShouldSerializenamed_stream() {
            return false;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
        private bool ShouldSerializecompressed_file() {
            return false;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
        private bool ShouldSerializeoutput() {
            return false;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
        private bool ShouldSerializealloc_log() {
            return false;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
        private bool ShouldSerializeCommon_data() {
            return false;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
        private bool ShouldSerializeUID_mapping_data() {
            return false;
        }
    }
}

#pragma warning restore 1591
