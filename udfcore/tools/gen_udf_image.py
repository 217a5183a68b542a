# Writes src/UdfCore/udf_image.cs: the tables, table properties and the row classes of the
# typed data set udf_image that udf_image.Designer.cs and udf_image_types.cs do not hold.
import os
U, I, S, B, D, L = 'uint', 'int', 'string', 'bool', 'System.DateTime', 'ulong'
# table: (columns [(name, type)], key column or None, parent (table, column) or None)
T = [
 ('volume', [('last_LSN', U), ('access_type', U), ('duplicate_metadata_flag', B), ('recording_date_time', D)], None, None),
 ('layer_break_point', [('LBN', U)], None, None),
 ('partition', [('starting_LSN', U), ('length', U)], None, None),
 ('identifier', [('volume_identifier', S), ('volume_set_identifier', S), ('application_identifier', S),
                 ('implementation_identifier', S), ('implementation_use', S), ('logical_volume_identifier', S),
                 ('file_set_identifier', S)], None, None),
 ('logical_dir_struct', [], 'logical_dir_struct_Id', None),
 ('directory', [('file_id', U)], 'directory_Id', ('logical_dir_struct', 'logical_dir_struct_Id')),
 ('file_entry', [('file_id', U), ('name', S), ('is_directory', B), ('Creation_date_time', D),
                 ('Modification_date_time', D), ('Access_date_time', D)], 'file_entry_Id', ('directory', 'directory_Id')),
 ('File_attributes', [('Mask', U), ('File_attributes_text', U)], None, ('file_entry', 'file_entry_Id')),
 ('physical_dir_struct', [], 'physical_dir_struct_Id', None),
 ('file', [('file_id', U), ('file_path', S)], 'file_Id_0', ('physical_dir_struct', 'physical_dir_struct_Id')),
 ('file_extent', [('LBN', U), ('extent_length', U), ('BP', L)], None, ('file', 'file_Id_0')),
 ('unallocated_space_bitmap', [('LBN', U), ('length', U)], None, None),
 ('metadata', [('file_entry_LBN', U)], 'metadata_Id', None),
 ('metadata_extent', [('LBN', U), ('extent_length', U)], None, ('metadata', 'metadata_Id')),
 ('metadata_mirror', [('file_entry_LBN', U)], 'metadata_mirror_Id', None),
 ('metadata_mirror_extent', [('LBN', U), ('extent_length', U)], None, ('metadata_mirror', 'metadata_mirror_Id')),
 ('named_streams', [], 'named_streams_Id', None),
 ('named_stream', [('file_id', U), ('file_name', S), ('file_path', S), ('LBN', U), ('extent_length', U)], None, ('named_streams', 'named_streams_Id')),
 ('compressed_file', [('LSNss', U), ('LSNse', U), ('original_file_name', S)], None, None),
 ('output', [('Filename_Image', S), ('Filename_Image0', S), ('Filename_Image1', S), ('Filename_Image_digest', S),
             ('Filename_Image0_digest', S), ('Filename_Image1_digest', S)], None, None),
 ('alloc_log', [('logical_volume_length', U), ('metadata_file_length', U), ('unallocated_space_bitmap_length', U)], None, None),
 ('Common_data', [('Common_date_time', D)], None, None),
 ('UID_mapping_data', [], 'UID_mapping_data_Id', None),
 ('UID_mapping_data_extent', [('LBN', U), ('extent_length', U)], None, ('UID_mapping_data', 'UID_mapping_data_Id')),
 ('SSIF_info', [], 'SSIF_info_Id', None),
 ('SSIF_file', [('file_id', U)], 'SSIF_file_Id', ('SSIF_info', 'SSIF_info_Id')),
 ('Base_file', [('file_id', U)], None, ('SSIF_file', 'SSIF_file_Id')),
 ('Dependent_file', [('file_id', U)], None, ('SSIF_file', 'SSIF_file_Id')),
]
# row classes already in udf_image_types.cs
HAVE = {'metadata_extent', 'metadata_mirror', 'metadata_mirror_extent', 'named_streams', 'named_stream',
        'compressed_file', 'output', 'alloc_log', 'Common_data', 'UID_mapping_data', 'UID_mapping_data_extent',
        'SSIF_info', 'SSIF_file', 'Base_file', 'Dependent_file'}
PARTIAL = {'metadata'}   # metadataRow: the child accessor is in udf_image_types.cs
children = {}
for t, cols, key, par in T:
    if par:
        children.setdefault(par[0], []).append(t)

o = []
w = o.append
w('// Typed data set udf_image: tables, table properties and row classes (with udf_image.Designer.cs')
w('// and udf_image_types.cs). Written by tools/gen_udf_image.py; checked in.')
w('namespace UdfCore {')
w('    public partial class udf_image : global::System.Data.DataSet {')
for t, cols, key, par in T:
    w('        private %sDataTable table%s;' % (t, t))
for p, cs in children.items():
    for c in cs:
        w('        private global::System.Data.DataRelation relation%s_%s;' % (p, c))
w('')
w('        public udf_image() {')
w('            this.BeginInit();')
w('            this.InitClass();')
w('            this.EndInit();')
w('        }')
for t, cols, key, par in T:
    w('')
    w('        public %sDataTable %s {' % (t, t))
    w('            get { return this.table%s; }' % t)
    w('        }')
for t, cols, key, par in T:
    allcols = [(c, ty) for c, ty in cols]
    w('')
    w('        public partial class %sDataTable : global::System.Data.DataTable {' % t)
    names = [c for c, _ in cols] + ([key] if key else []) + ([par[1]] if par else [])
    for n in names:
        w('            private global::System.Data.DataColumn column%s;' % n)
    w('')
    w('            public %sDataTable() {' % t)
    w('                this.TableName = "%s";' % t)
    w('                this.BeginInit();')
    w('                this.InitClass();')
    w('                this.EndInit();')
    w('            }')
    for n in names:
        w('')
        w('            public global::System.Data.DataColumn %sColumn {' % n)
        w('                get { return this.column%s; }' % n)
        w('            }')
    w('')
    w('            public int Count {')
    w('                get { return this.Rows.Count; }')
    w('            }')
    w('')
    w('            public %sRow this[int index] {' % t)
    w('                get { return ((%sRow)(this.Rows[index])); }' % t)
    w('            }')
    w('')
    w('            internal void InitVars() {')
    for n in names:
        w('                this.column%s = base.Columns["%s"];' % (n, n))
    w('            }')
    w('')
    w('            private void InitClass() {')
    for c, ty in cols:
        w('                this.column%s = new global::System.Data.DataColumn("%s", typeof(%s), null, global::System.Data.MappingType.Element);' % (c, c, ty))
        w('                base.Columns.Add(this.column%s);' % c)
    if key:
        w('                this.column%s = new global::System.Data.DataColumn("%s", typeof(int), null, global::System.Data.MappingType.Hidden);' % (key, key))
        w('                base.Columns.Add(this.column%s);' % key)
        w('                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] { this.column%s }, true));' % key)
        w('                this.column%s.AutoIncrement = true;' % key)
        w('                this.column%s.AllowDBNull = false;' % key)
        w('                this.column%s.Unique = true;' % key)
    if par:
        w('                this.column%s = new global::System.Data.DataColumn("%s", typeof(int), null, global::System.Data.MappingType.Hidden);' % (par[1], par[1]))
        w('                base.Columns.Add(this.column%s);' % par[1])
    w('            }')
    w('')
    w('            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {')
    w('                return new %sRow(builder);' % t)
    w('            }')
    w('')
    w('            protected override global::System.Type GetRowType() {')
    w('                return typeof(%sRow);' % t)
    w('            }')
    w('        }')
    if t in HAVE:
        continue
    w('')
    w('        public %sclass %sRow : global::System.Data.DataRow {' % ('partial ' if t in PARTIAL else '', t))
    w('            private %sDataTable table%s;' % (t, t))
    w('')
    w('            internal %sRow(global::System.Data.DataRowBuilder rb) : base(rb) {' % t)
    w('                this.table%s = ((%sDataTable)(this.Table));' % (t, t))
    w('            }')
    for c, ty in cols:
        w('')
        w('            public %s %s {' % (ty, c))
        w('                get { return ((%s)(this[this.table%s.%sColumn])); }' % (ty, t, c))
        w('                set { this[this.table%s.%sColumn] = value; }' % (t, c))
        w('            }')
        if ty in (D, S):
            w('')
            w('            public bool Is%sNull() {' % c)
            w('                return this.IsNull(this.table%s.%sColumn);' % (t, c))
            w('            }')
    for ch in ([] if t in PARTIAL else children.get(t, [])):
        w('')
        w('            public %sRow[] Get%sRows() {' % (ch, ch))
        w('                if ((this.Table.ChildRelations["%s_%s"] == null)) {' % (t, ch))
        w('                    return new %sRow[0];' % ch)
        w('                }')
        w('                return ((%sRow[])(this.GetChildRows(this.Table.ChildRelations["%s_%s"])));' % (ch, t, ch))
        w('            }')
    if par:
        w('')
        w('            public %sRow %sRow {' % (par[0], par[0]))
        w('                get { return ((%sRow)(this.GetParentRow(this.Table.ParentRelations["%s_%s"]))); }' % (par[0], par[0], t))
        w('                set { this.SetParentRow(value, this.Table.ParentRelations["%s_%s"]); }' % (par[0], t))
        w('            }')
    w('        }')
w('    }')
w('}')
out = os.path.join(os.path.dirname(__file__), '..', 'src', 'UdfCore', 'udf_image.cs')
open(out, 'w').write('\n'.join(o) + '\n')
