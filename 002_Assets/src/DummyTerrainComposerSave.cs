/*
 * Declares a component that does nothing at runtime. It only stores a large tree of public fields,
 * which Unity's serializer saves and restores with the scene or prefab that holds it. There are no
 * methods, and no field is declared as int, float or bool. Scalars are strings, next to Unity
 * value types (Color, Vector2, Vector3, Rect), AnimationCurve and object references. The nested
 * [System.Serializable] classes are stored inline inside whichever field declares them. Shapes
 * such as Precurve, PrecolourRange, Preimage, ColourRangeValue and Remarks are reused at several
 * depths, so one class definition governs every place it appears.
 */
using UnityEngine;

/// <summary>
/// An empty menu path keeps the component out of the editor's Add Component menu. It can still live
/// on objects that already carry it, or be attached with AddComponent.
/// </summary>
[AddComponentMenu("")]
public class DummyTerrainComposerSave : MonoBehaviour {

    /// <summary>
    /// With only UnityEngine imported, a bare Object means UnityEngine.Object, the same type the
    /// nested classes later spell out in full. Unity stores such a field as a reference to an asset
    /// or scene object, not as a copy of that object's content.
    /// </summary>
    public Object Combine_Children;
    /// <summary>
    /// Values that look numeric or boolean are declared as string here, and nothing in the class
    /// gives them a format. Reading one as a number or flag means parsing the text, and a bad
    /// string is only detected at that point.
    /// </summary>
    public string software_version;
    public string software_id;
    public string filename;
    public Object tex1;
    /// <summary>
    /// Unity serializes string arrays with their element order intact, so entries keep their
    /// positions across a save and reload. Nothing here ties the lengths of these lists to one
    /// another.
    /// </summary>
    public string[] heightmap_resolution_list;
    public string[] splatmap_resolution_list;
    public string[] detailmap_resolution_list;
    public string[] detail_resolution_per_patch_list;
    public string[] image_import_max_settings;
    public string tree_number;
    /// <summary>
    /// Elements of these arrays are nested serializable classes stored inline. After a reload, two
    /// slots never share one instance, even if they pointed at the same object before saving,
    /// because Unity does not keep references between plain serializable classes.
    /// </summary>
    public Subfilter[] subfilter;
    public DummyFilter[] filter;
    public Object script;
    public string show_prelayer;
    /// <summary>
    /// The single prelayer field is a separate inline instance from every element of prelayers.
    /// Once serialized, editing one never changes the other.
    /// </summary>
    public Prelayer[] prelayers;
    public Prelayer prelayer;
    public string prelayer_stack;
    /// <summary>
    /// Unlike prelayer_stack above it, area_stack is a string array, so the two cannot be swapped
    /// without losing stored data.
    /// </summary>
    public string[] area_stack;
    public string area_stack_enabled;
    public string area_skip;
    public string count_area;
    public string layer_count;
    public string placed_count;
    public string layer_heightmap;
    public string layer_color;
    public string layer_splat;
    public string layer_tree;
    public string layer_grass;
    public string layer_object;
    public string layer_heightmap_foldout;
    public string layer_color_foldout;
    public string layer_splat_foldout;
    public string layer_tree_foldout;
    public string layer_grass_foldout;
    public string layer_object_foldout;
    /// <summary>
    /// These three current_ fields are independent inline copies of their types. After a reload
    /// they are not the same objects as any entry in filter, subfilter or the prelayers' layer
    /// arrays.
    /// </summary>
    public DummyLayer current_layer;
    public DummyFilter current_filter;
    public Subfilter current_subfilter;
    public string terrain_text;
    /// <summary>
    /// Each DummyTerrain element carries its own Prearea, colour map, RawSaveFile and many
    /// settings, so this array is one of the heaviest parts of the saved data.
    /// </summary>
    public DummyTerrain[] terrains;
    public string raw_path;
    public string raw_save_path;
    public string terrains_foldout;
    public string terrains_active;
    public string terrains_foldout2;
    /// <summary>
    /// Remarks is reused at the root, in Prelayer, in Prelayer's Description and in DummyLayer.
    /// Changing its fields changes all four at once.
    /// </summary>
    public Remarks remarks;
    public string terrain_instances;
    public string terrain_asset_erase;
    public string terrain_tiles;
    public string terrain_path;
    /// <summary>
    /// terrain_parent and terrain_slice_parent below are object references. They follow the
    /// referenced object rather than holding its data, and Unity serializes a missing target as an
    /// empty reference.
    /// </summary>
    public Object terrain_parent;
    public string terrain_scene_name;
    public string terrain_asset_name;
    public string terrain_slice_path;
    public Object terrain_slice_parent;
    /// <summary>
    /// The swap and copy block pairs string selectors and indices with full inline instances of
    /// PrecolourRange, SwapTree, TreeOutput, ObjectOutput, Presubfilter and Subfilter. Each
    /// instance is its own copy.
    /// </summary>
    public string swap_color_range_select;
    public string swap_color_range_number;
    public PrecolourRange swap_precolor_range;
    public string copy_color_range_select;
    public string swap_tree_select;
    public SwapTree swap_tree1;
    public TreeOutput swap_tree_output;
    public string swap_tree_position;
    public string copy_tree_select;
    public SwapTree copy_tree1;
    public string swap_object_select;
    public ObjectOutput swap_object_output;
    public string swap_object_number;
    public string copy_object_select;
    public string swap_description_select;
    public string swap_description_prelayer_index;
    public string swap_description_position;
    public string copy_description_select;
    public string copy_description_prelayer_index;
    public string copy_description_position;
    public string swap_layer_select;
    public string swap_prelayer_index;
    public string swap_layer_index;
    public string copy_layer_select;
    public string copy_prelayer_index;
    public string copy_layer_index;
    public string swap_filter_select;
    public string copy_filter_select;
    public string swap_subfilter_select;
    public Presubfilter swap_presubfilter;
    public string swap_subfilter_index;
    public string copy_subfilter_select;
    public Subfilter copy_subfilter1;
    /// <summary>
    /// preterrain is one more inline DummyTerrain, held apart from the terrains array.
    /// </summary>
    public DummyTerrain preterrain;
    public string mix;
    public string xx;
    public string zz;
    public string resolution;
    public string splat_plus;
    public string Rad2Deg;
    /// <summary>
    /// grass_detail is a string array, while the count_ fields after it are single strings. Code
    /// that treats the counters as numbers has to parse them.
    /// </summary>
    public string[] grass_detail;
    public string count_value;
    public string count_color_range;
    public string count_prelayer;
    public string count_layer;
    public string count_tree;
    public string count_object;
    public string count_filter;
    public string count_subfilter;
    public string call_from;
    public string random_range;
    public string random_range2;
    /// <summary>
    /// color1 and color2 are Color structs. A Color created by the serializer with no stored value
    /// has all four channels at zero.
    /// </summary>
    public Color color1;
    public Color color2;
    /// <summary>
    /// The four channel strings sit beside the Color fields but are not linked to them. Writing
    /// color_r does not change color1, color2 or color.
    /// </summary>
    public string color_r;
    public string color_g;
    public string color_b;
    public string color_a;
    /// <summary>
    /// The output strings here are plain text fields. They are separate from the TreeOutput and
    /// ObjectOutput class instances declared higher up.
    /// </summary>
    public string heightmap_output;
    public string heightmap_output_layer;
    public string color_output;
    public string splat_output;
    public string tree_output;
    public string grass_output;
    public string object_output;
    public string line_output;
    public string button1;
    public string button_export;
    public string button_generate_text;
    /// <summary>
    /// AnimationCurve is a class whose keyframes Unity writes inline. The four export curves are
    /// therefore independent and can hold different key counts.
    /// </summary>
    public Object export_texture;
    public string export_bytes;
    public string export_file;
    public string export_path;
    public string export_name;
    public string export_color_advanced;
    public Color export_color;
    public string export_color_curve_advanced;
    public AnimationCurve export_color_curve;
    public AnimationCurve export_color_curve_red;
    public AnimationCurve export_color_curve_green;
    public AnimationCurve export_color_curve_blue;
    /// <summary>
    /// The generate_ group holds timing, mode and error values as strings. Any arithmetic on them
    /// requires conversion first.
    /// </summary>
    public string generate;
    public string generate_manual;
    public string generate_speed;
    public string generate_speed_display;
    public string generate_speed_manual;
    public string generate_sub_break;
    public string generate_pause;
    public string generate_call_time;
    public string generate_call_time2;
    public string generate_call_delay;
    public string generate_time;
    public string generate_time_start;
    public string generate_on_top;
    public string generate_world_mode;
    public string generate_auto;
    public string generate_auto_mode;
    public string generate_auto_delay1;
    public string generate_auto_delay2;
    public string generate_call;
    public string generate_error;
    public string generate_export;
    public string grass_resolution_old;
    public Color color;
    public string object_speed;
    public string object_speed_manual;
    public string runtime;
    public string auto_speed;
    public string auto_speed_time;
    public string auto_speed_object_time;
    public string min_speed;
    public string frames;
    public string object_frames;
    public string target_frame;
    public string only_heightmap;
    public string terrain_index_old;
    /// <summary>
    /// tree_color is a Color struct, unlike the tree-related string fields around it.
    /// </summary>
    public Color tree_color;
    public string layer_x;
    public string layer_y;
    public string unload_textures;
    public string clean_memory;
    public string splat_total;
    /// <summary>
    /// A string array named objects_placed appears at the root and again in Prelayer, DummyLayer,
    /// ObjectOutput and SwapTree. Each is a separate list stored with its owner.
    /// </summary>
    public string[] objects_placed;
    /// <summary>
    /// object_info is a single inline DummyObjectInfo holding Vector3 position, rotation and
    /// distance values next to string modes.
    /// </summary>
    public DummyObjectInfo object_info;
    /// <summary>
    /// The heightmap, detailmap, local and map coordinates here are all strings. The _old pair
    /// mirrors the first pair but is stored independently.
    /// </summary>
    public string heightmap_x;
    public string heightmap_y;
    public string heightmap_x_old;
    public string heightmap_y_old;
    public string detailmap_x;
    public string detailmap_y;
    public string h_local_x;
    public string h_local_y;
    public string map_x;
    public string map_y;
    public string measure_normal;
    /// <summary>
    /// erosion_list is an ordered string array, kept apart from the single erosion_move string.
    /// </summary>
    public string[] erosion_list;
    public string erosion_move;
    public string place;
    /// <summary>
    /// position, scale and normal are the only Vector3 fields in this stretch. height and degree
    /// next to them are strings.
    /// </summary>
    public Vector3 position;
    public Vector3 scale;
    public string height;
    public string height_interpolated;
    public string degree;
    public Vector3 normal;
    public string local_x_rot;
    public string local_y_rot;
    public string local_x;
    public string local_y;
    public string a;
    public string b;
    /// <summary>
    /// The measure tool mixes string flags with two Vector2 terrain points, an exact one and an
    /// interpolated one, plus converter input and output strings.
    /// </summary>
    public string measure_tool;
    public string measure_tool_foldout;
    public string measure_tool_active;
    public string measure_tool_undock;
    public string measure_tool_clicked;
    public string measure_tool_range;
    public string measure_tool_inrange;
    public Vector2 measure_tool_terrain_point;
    public Vector2 measure_tool_terrain_point_interpolated;
    public string measure_tool_converter_foldout;
    public string measure_tool_converter_height_input;
    public string measure_tool_converter_height;
    public string measure_tool_converter_angle_input;
    public string measure_tool_converter_angle;
    /// <summary>
    /// stitch_tool_curve is a plain AnimationCurve. The smooth tool further down uses Precurve
    /// wrappers instead, which carry extra menu and offset data.
    /// </summary>
    public string stitch_tool;
    public string stitch_tool_foldout;
    public string stitch_tool_border_influence;
    public AnimationCurve stitch_tool_curve;
    public string stitch_tool_strength;
    public string stitch_command;
    public string smooth_tool;
    public string smooth_tool_foldout;
    public string smooth_tool_strength;
    public string smooth_tool_repeat;
    public string smooth_tool_advanced;
    public string smooth_tool_layer_strength;
    public string smooth_command;
    /// <summary>
    /// smooth_tool_terrain is a string array. smooth_tool_terrain_select is a separate single
    /// string, not an index type.
    /// </summary>
    public string[] smooth_tool_terrain;
    public string smooth_tool_terrain_select;
    /// <summary>
    /// These two Precurve instances are inline and independent. Each holds its own curve,
    /// default_curve and menu Rect.
    /// </summary>
    public Precurve smooth_tool_height_curve;
    public Precurve smooth_tool_angle_curve;
    public string quick_tools;
    public string quick_tools_foldout;
    public string slice_tool;
    public string slice_tool_active;
    public string slice_tool_foldout;
    public string slice_tool_heightmap_foldout;
    public string slice_tool_all_foldout;
    /// <summary>
    /// slice_tool_rect is a Unity Rect (x, y, width, height), and slice_tool_offset is a Vector2.
    /// The erase options next to them are strings.
    /// </summary>
    public Rect slice_tool_rect;
    public Object slice_tool_terrain;
    public string slice_tool_erase_terrain_scene;
    public string slice_tool_erase_terrain_data;
    public Vector2 slice_tool_offset;
    public string slice_tool_min_height;
    public string sphere_draw;
    public string sphere_radius;
    /// <summary>
    /// measure_tool_point_old is a Vector3, while the current measure points above are Vector2. The
    /// two are not interchangeable without conversion.
    /// </summary>
    public Vector3 measure_tool_point_old;
    public string image_tools;
    /// <summary>
    /// texture_tool and heightmap_tool are inline tool records. Each one nests further classes:
    /// Preimage and PrecolourRange for the first, DummyPerlin and RawSaveFile for the second.
    /// </summary>
    public DummyTextureTool texture_tool;
    public DummyHeightMapTool heightmap_tool;
    public string description_display;
    public string description_space;
    /// <summary>
    /// curve_in_memory_old is a whole Precurve, whereas Precurve itself keeps curve_in_memory only
    /// as a string.
    /// </summary>
    public Precurve curve_in_memory_old;
    /// <summary>
    /// The mesh capture group stores three object references, image sizes as strings, and two Color
    /// fields for foreground and background.
    /// </summary>
    public string meshcapture_tool;
    public string meshcapture_tool_foldout;
    public Object meshcapture_tool_object;
    public Object meshcapture_tool_image;
    public Object meshcapture_tool_pivot;
    public string meshcapture_tool_image_width;
    public string meshcapture_tool_image_height;
    public string meshcapture_tool_scale;
    public string meshcapture_tool_save_scale;
    public string meshcapture_tool_shadows;
    public Color meshcapture_tool_color;
    public Color meshcapture_background_color;
    public string break_x_step;
    public string row_object_count;
    public string break_x;
    public string break_time;
    public string break_time_set;
    public string generate_settings;
    public string generate_settings_foldout;
    public string tile_resolution;
    public string trees_maximum;
    /// <summary>
    /// script_base, tree_script and grass_script are object references. Unity resolves them against
    /// assets or scene objects on load, not against type names.
    /// </summary>
    public Object script_base;
    public Object tree_script;
    public Object grass_script;
    public string tc_id;
    /// <summary>
    /// settings holds one inline DummySettings. The field order inside that class is itself
    /// constrained, as noted there.
    /// </summary>
    public DummySettings settings;
    public string layerHit;
    public Object TerrainComposer_Parent;
    public string filter_value;
    public string filter_strength;
    public string filter_input;
    public string filter_combine;
    public string filter_combine_start;
    public string subfilter_value;
    /// <summary>
    /// byte_hi2, byte_hi and byte_lo are stored as strings like the other scalars. Nothing in this
    /// class converts them.
    /// </summary>
    public string byte_hi2;
    public string byte_hi;
    public string byte_lo;
    /// <summary>
    /// raw_files is a string array. The DummyRaw records elsewhere keep their own path strings
    /// independently of it.
    /// </summary>
    public string[] raw_files;
    public string converted_resolutions;
    public string converted_version;
    /// <summary>
    /// These two references and the rtp_script reference inside DummyTerrain are untyped
    /// UnityEngine.Object fields. Any component type can be assigned to them.
    /// </summary>
    public Object RTP_LODmanager1;
    public Object rtpLod_script;

    /// <summary>
    /// Remarks holds three strings for a text field and its foldout. It has no nested types, so it
    /// adds a single level wherever it is embedded.
    /// </summary>
    [System.Serializable]
    public class Remarks {

        public string textfield_foldout;
        public string textfield_length;
        public string textfield;

    }

    /// <summary>
    /// Prearea stores area rectangles (current, old, max), a centre and an image offset as Vector2,
    /// and a rotation as Vector3. Step sizes are Vector2, while all resolution values are strings.
    /// </summary>
    [System.Serializable]
    public class Prearea {

        public string active;
        public string foldout;
        public Rect area;
        public Rect area_old;
        public Rect area_max;
        public Vector2 center;
        public Vector2 image_offset;
        public Vector3 rotation;
        public string rotation_active;
        public string link_start;
        public string link_end;
        public string resolution;
        public string custom_resolution;
        public Vector2 step;
        public Vector2 step_old;
        public Vector2 conversion_step;
        public string resolution_mode;
        public string resolution_mode_text;
        public string resolution_tooltip_text;
        public string tree_resolution;
        public string object_resolution;
        public string tree_resolution_active;
        public string object_resolution_active;

    }

    /// <summary>
    /// Prelayer is the top of the deepest nesting in this component. It goes prelayers, layer,
    /// object_output, line_placement, preimage, precolor_range, color_range, precurve: eight
    /// serializable classes below the component. Unity's serializer caps such nesting at ten
    /// levels.
    /// </summary>
    [System.Serializable]
    public class Prelayer {

        public string foldout;
        public string linked;
        public Remarks remarks;
        public string interface_display_layergroup;
        public string interface_display_layer;
        public string layers_foldout;
        public string layers_active;
        /// <summary>
        /// index and level are strings, so ordering or comparing prelayers by them means parsing
        /// first.
        /// </summary>
        public string index;
        public string level;
        /// <summary>
        /// Each prelayer owns its own DummyLayer array inline. Layers are not shared between
        /// prelayers after serialization.
        /// </summary>
        public DummyLayer[] layer;
        public Predescription predescription;
        public string layer_text;
        public string layer_output;
        public Rect view_menu_rect;
        public string view_heightmap_layer;
        public string view_color_layer;
        public string view_splat_layer;
        public string view_tree_layer;
        public string view_grass_layer;
        public string view_object_layer;
        public string view_only_selected;
        public string x;
        public string y;
        public string counter_y;
        public string count_terrain;
        public string break_x_value;
        /// <summary>
        /// prearea is a full Prearea, kept separate from the area string just below it.
        /// </summary>
        public Prearea prearea;
        public string area;
        public string[] objects_placed;

        /// <summary>
        /// Predescription keeps the Description array and the description_enum string array side by
        /// side. Nothing here keeps their lengths equal.
        /// </summary>
        [System.Serializable]
        public class Predescription {

            public Description[] description;
            public string[] description_enum;
            public string description_position;
            public string layer_index;
            public string description_index;

            /// <summary>
            /// Description carries its own Remarks and two Rects, plus layer_index as a string, so
            /// a description points at layers by a text index.
            /// </summary>
            [System.Serializable]
            public class Description {

                public string foldout;
                public string text;
                public Remarks remarks;
                public string edit;
                public string disable_edit;
                public Rect menu_rect;
                public Rect rect;
                public string layer_index;
                public string layers_active;
                public string layers_foldout;
                public string swap_text;
                public string swap_select;
                public string copy_select;

            }

        }
        


    }

    /// <summary>
    /// AutoSearch is embedded in Preimage, in DummyRaw and twice in DummySettings (colour map and
    /// normal map). Each use is a separate copy with its own counts and start positions.
    /// </summary>
    [System.Serializable]
    public class AutoSearch {

        public string path_full;
        public string path;
        public string foldout;
        public string custom;
        public string digits;
        public string format;
        public string filename;
        public string fullname;
        public string name;
        public string extension;
        public string start_x;
        public string start_y;
        public string start_n;
        public string count_x;
        public string count_y;
        public string display;
        public string select_index;
        public Rect menu_rect;
        public string output_format;
        
    }

    /// <summary>
    /// Preimage holds an array of object references for images plus a single texture reference. It
    /// also nests its own PrecolourRange and AutoSearch, so every Preimage carries both.
    /// </summary>
    [System.Serializable]
    public class Preimage {

        public PrecolourRange precolor_range;
        public string settings_foldout;
        public string image_number;
        public Object[] image;
        public Object texture;
        public string tile_offset;
        public Color image_color;
        /// <summary>
        /// image_curve is an inline AnimationCurve with its own keys, separate from the curves
        /// inside precolor_range.
        /// </summary>
        public AnimationCurve image_curve;
        public string splatmap;
        public string flip_x;
        public string flip_y;
        public string clamp;
        public string list_length;
        public string list_row;
        public string image_list_mode;
        public string image_mode;
        public string select_mode;
        public string import_max_size;
        public string import_max_size_list;
        public string short_list;
        public string image_auto_scale;
        public Vector2 conversion_step;
        public string tile_x;
        public string tile_y;
        public string tile_offset_x;
        public string tile_offset_y;
        public string rgb;
        public string rotation;
        public string rotation_value;
        public string output;
        public string output_pos;
        public string output_alpha;
        public string edge_blur;
        public string edge_blur_radius;
        public string alpha;
        public AutoSearch auto_search;

    }

    /// <summary>
    /// PrecolourRange nests a ColourRange array and one ColourRangeValue. Its three channel curves
    /// are AnimationCurve fields, independent of any ColourRange's Precurve.
    /// </summary>
    [System.Serializable]
    public class PrecolourRange {

        public string foldout;
        public string color_ranges_active;
        public string color_ranges_foldout;
        public string palette;
        public AnimationCurve curve_red;
        public AnimationCurve curve_green;
        public AnimationCurve curve_blue;
        public string interface_display;
        public string index;
        public string one_color;
        public Rect menu_rect;
        public string text;
        public Rect rect;
        public string detect_max;
        public ColourRange[] color_range;
        public ColourRangeValue color_range_value;
       
        /// <summary>
        /// Each ColourRange holds start and end Colors plus its own Precurve. Every range adds one
        /// Precurve level under PrecolourRange.
        /// </summary>
        [System.Serializable]
        public class ColourRange {

            public Color color_color_range;
            public Color color_start;
            public Color color_end;            
            public string one_color;
            public Rect curve_menu_rect;
            public string invert;
            public string swap_text;
            public string swap_select;
            public string copy_select;
            public string output;
            public string select_output;
            public Precurve precurve;

        }



    }

    /// <summary>
    /// Precurve wraps two AnimationCurves, curve and default_curve, each serialized inline with its
    /// own keys. pivot is an object reference, and the offset fields are Vector2.
    /// </summary>
    [System.Serializable]
    public class Precurve {

        public string curve_in_memory;
        public string curve_text;
        public Rect menu_rect;
        public AnimationCurve curve;
        public AnimationCurve default_curve;
        public string abs;
        public string type;

        //Recurve 
        public string active;
        public string settings_foldout;
        public string frequency;
        public Vector2 offset;
        public Vector2 offset_range;
        public Vector2 offset_middle;
        public string detail; 
        public string detail_strength;
        public Object pivot;
        public string strength;
        
    }

    /// <summary>
    /// ColourRangeValue holds three parallel-looking string arrays plus a curve. The class does not
    /// enforce equal lengths, so code indexing one by the other's count has to check bounds.
    /// </summary>
    [System.Serializable]
    public class ColourRangeValue {

	    public string [] value;
	    public string [] select_value;
	    public string active;
	    public string [] text;
	    public string value_total;
	    public string active_total;
        public AnimationCurve curve;

    }

    /// <summary>
    /// Prefilter holds only strings, including filter_index. It links to filters by text rather
    /// than by holding DummyFilter instances.
    /// </summary>
    [System.Serializable]
    public class Prefilter {

        public string filter_text;
        public string foldout;
        public string filter_index;
        public string filters_active;
        public string filters_foldout;

    }

    /// <summary>
    /// TreeOutput keeps the tree list as strings and nests one ColourRangeValue. It is used both in
    /// DummyLayer and as swap_tree_output at the root.
    /// </summary>
    [System.Serializable]
    public class TreeOutput {

        public string active;
        public Color color_tree;
        public string foldout;
        public string strength;
        public string interface_display;
        public string icon_display;
        public string trees_active;
        public string trees_foldout;
        public string tree_terrain;
        public string terrain_tree_assigned;
        public string tree_text;
        public string scale;
        public string[] tree;
        public ColourRangeValue tree_value;
        public string placed;
        
    }

    /// <summary>
    /// ObjectOutput nests LinePlacement and RotationMap, and each of those holds a full Preimage.
    /// An ObjectOutput therefore carries two separate image setups.
    /// </summary>
    [System.Serializable]
    public class ObjectOutput {

        public string foldout;
        public Color color_object;
        public LinePlacement line_placement;
        public string object_mode;
        public string icon_display;
        public string objects_active;
        public string objects_foldout;        
        public string strength;
        public string interface_display;
        public string object_set;        
        public string object_text;
        public string scale;
        public string min_distance_x;
        public string min_distance_z;
        public string min_distance_x_rot;
        public string min_distance_z_rot;
        public string group_rotation;
        public string group_rotation_steps;
        /// <summary>
        /// group_rotation_step is the only Vector3 here. The minimum distances and rotation values
        /// around it are strings.
        /// </summary>
        public Vector3 group_rotation_step;
        public string[] objects_placed;
        public string placed;
        public string[] objects_placed_rot;
        /// <summary>
        /// The @ prefix is not part of the name, so Unity stores this array under the key object.
        /// </summary>
        public string[] @object; //Object has become reserved key word
        public ColourRangeValue object_value;
        public RotationMap rotation_map;
        public string search_active;
        public string search_erase_doubles;
        public Object search_object;

        /// <summary>
        /// LinePlacement's Preimage is the route by which the deepest nesting chain passes through
        /// ObjectOutput.
        /// </summary>
        [System.Serializable]
        public class LinePlacement {

            public string foldout;
            public Preimage preimage;
            public string[] line_list;
            public string line_list_foldout;

        }

        [System.Serializable] 
        public class RotationMap {
            public string active;
            public Preimage preimage;
        }
            

    }

    /// <summary>
    /// The attribute still applies across the blank line, since attributes bind to the next
    /// declaration regardless of whitespace.
    /// </summary>
    [System.Serializable]

    public class DummyLayer {

        public string software_id;
        public string active;
        public string foldout;
        public Color color_layer;
        public string output;
        public string strength;
        
        //Layer modifiers
        public string zoom;
        /// <summary>
        /// These three Vector2 fields share their names with the offset fields in Precurve but
        /// belong to the layer itself.
        /// </summary>
        public Vector2 offset;
        public Vector2 offset_range; 
        public Vector2 offset_middle;
        public string drawn;

        public string text;
        public string text_placed;
        public Rect rect;
        public string edit;
        public string disable_edit;
        public string smooth;
        public Remarks remarks;
        /// <summary>
        /// The six output members are each inline instances. A layer always carries all of them in
        /// saved data, whichever output string is selected.
        /// </summary>
        public HeightOutput height_output;
        public ColourOutput color_output;
        public SplatOutput splat_output;
        public TreeOutput tree_output;
        public GrassOutput grass_output;
        public ObjectOutput object_output;
        public Rect menu_rect;
        public string swap_text;
        public string swap_select;
        public string copy_select;
        public Prefilter prefilter;
        public string[] objects_placed;

        //SubClasses

        [System.Serializable]
        public class HeightOutput {

            /// <summary>
            /// HeightOutput is the smallest output type and holds only strings.
            /// </summary>
            public string value;
            public string strength;
            
            public string perlin_foldout;

        }

        [System.Serializable]
        public class ColourOutput {

            public string active; 
            public string foldout;
            public string strength;
            /// <summary>
            /// precolor_range_enum and precolor_range are separate arrays. Their lengths and
            /// element order are not linked by this class.
            /// </summary>
            public string[] precolor_range_enum;
            public PrecolourRange[] precolor_range;
            public string color_text;
            

        }


        [System.Serializable]
        public class SplatOutput {

            public string active;
            public string foldout;
            public Color color_splat;
            public string strength;
            /// <summary>
            /// mix, splat_calc and swap_text are string arrays and curves is a Precurve array. Each
            /// may hold a different number of entries.
            /// </summary>
            public string[] mix;
            public string splat_text;
            public string splat_terrain;
            public string terrain_splat_assigned;
            public string mix_mode;
            public Precurve[] curves;
            public string splat;
            public ColourRangeValue splat_value;
            public string[] splat_calc;
            public string[] swap_text;



        }

        [System.Serializable]
        public class GrassOutput {

        	public string active;
        	public string foldout;
        	public Color color_grass;
        	public string strength;
        	public string grass_terrain;
        	public string grass_text;
        	/// <summary>
        	/// GrassOutput mirrors SplatOutput's mix, curves and value layout, and adds a
        	/// DummyGrass array.
        	/// </summary>
        	public string[] mix;
        	public string mix_mode;
        	public Precurve[] curves;
        	public DummyGrass[] grass;
            public ColourRangeValue grass_value;
            public string[] grass_calc;

            /// <summary>
            /// DummyGrass stores prototypeindex and value as strings.
            /// </summary>
            [System.Serializable]
            public class DummyGrass {

                public string foldout;
                public string active;
                public string prototypeindex;
                public string value;
                    
            }


        }

            
    }

    
    /// <summary>
    /// DummyRaw is embedded in both DummyFilter and Subfilter, each with its own AutoSearch copy.
    /// </summary>
    [System.Serializable]
    public class DummyRaw {

        public string foldout;
        public string settings_foldout;
        public string raw_number;
        public string file_index;
        public string file_foldout;
        public string path;
        public string tile_offset;
        public string flip_x;
        public string flip_y;
        public string clamp;
        public string list_length;
        public string list_row;
        public string display_short_list;
        public string raw_list_mode; // Serialize any name != "mode" 
        public string raw_mode;
        public AutoSearch auto_search;
        public string raw_auto_scale;
        public Vector2 conversion_step;
        public string tile_x;
        public string tile_y;
        public string tile_link;
        public string tile_offset_x;
        public string tile_offset_y;
        public string rgb;
        public string rotation;
        public string rotation_value;
        public string output;
        public string output_pos;

    }

    /// <summary>
    /// Presubfilter refers to subfilters through the subfilter_index string rather than by holding
    /// Subfilter instances.
    /// </summary>
    [System.Serializable]
    public class Presubfilter {

        public string subfilter_text;
        public string foldout;
        public string subfilters_active;
        public string subfilters_foldout;
        public string subfilter_index;

    }

    /// <summary>
    /// DummyFilter holds one DummyRaw, one Preimage, several Precurves and a Presubfilter inline. A
    /// single filter therefore stores a sizeable subtree.
    /// </summary>
    [System.Serializable]
    public class DummyFilter {

        public string active;
        public string foldout;
        public string curve_foldout;
        public Color color_filter;
        public string strength;
        public string length;
        public string linked;
        public string device;
        public string type;
        public string type2;
        public string change_mode;
        public DummyRaw raw;
        
        //Filters

        public string combine;
        /// <summary>
        /// last_value_x and last_value_y are independent string arrays. last_pos_x is a single
        /// string.
        /// </summary>
        public string[] last_value_x;
        public string[] last_value_y;
        public string last_pos_x;
        public string smooth_y;
        public string last_value_declared;
        public Preimage preimage;
        public Color lerp_color_old;
        /// <summary>
        /// The five directional Precurves each have a matching Rect further down, but the pairing
        /// is by name only.
        /// </summary>
        public Precurve precurve_x_left;
        public Precurve precurve_x_right;
        public Precurve precurve_y;
        public Precurve precurve_z_left;
        public Precurve precurve_z_right;
        public Rect curve_x_left_menu_rect;
        public Rect curve_x_right_menu_rect;
        public Rect curve_y_menu_rect;
        public Rect curve_z_left_menu_rect;
        public Rect curve_z_right_menu_rect;
        /// <summary>
        /// precurve_list and precurve are separate. The single precurve is not an element of the
        /// list after a reload.
        /// </summary>
        public Precurve[] precurve_list;
        public Precurve precurve;
        public string curve_position;
        public Precurve prerandom_curve;
        public string output;
        public string range_start;
        public string range_end;
        public string swap_text;
        public string swap_select;
        public string copy_select;
        public string color_output_index;
        public string splat_range_length;
        public string splat_range_foldout;
        /// <summary>
        /// splat_range is a string array. splat_range_length is a separate string that is not kept
        /// in step with it by this class.
        /// </summary>
        public string[] splat_range;
        public Presubfilter presubfilter;
        public string sub_strength_set;
        public UnityEngine.Object preview_texture;
        public string splatmap;
        public string splat_index;
        



    }

    /// <summary>
    /// Subfilter carries its own Preimage, PrecolourRange, Precurve list, random Precurve and
    /// DummyRaw. It is one of the largest inline records.
    /// </summary>
    [System.Serializable]
    public class Subfilter {

        public string active;
        public string foldout;
        public Color color_subfilter;
        public string linked;
        public string type;
        public string output;
        public string output_max;
        public string output_count;
        public string output_count_min;
        public string strength;
        public string range_start;
        public string range_end;
        public string range_count;
        public Preimage preimage;
        public PrecolourRange precolor_range;
        public Precurve[] precurve_list;
        public Precurve precurve;
        public Rect curve_menu_rect;
        public string curve_inv;
        public string curve_position;
        public Precurve prerandom_curve;
        public Rect random_curve_menu_rect;
        public string random_curve_inv;
        public string swap_text;
        public string swap_select;
        public string copy_select;

        //Subfilter
        public string from_tree;
        public DummyRaw raw;
        public string mode;
        public string smooth;
        public string smooth_method;
        public string splatmap;
        public string splat_index;

        //RayTest
        public string layerMask;
        public string cast_height;
        public string ray_length;
        public string ray_radius;
        /// <summary>
        /// ray_direction is a Vector3. The cast height, length and radius before it are strings.
        /// </summary>
        public Vector3 ray_direction;



    }

    /// <summary>
    /// RawSaveFile appears in DummyTerrain and DummyHeightMapTool. Its resolution is a Vector2,
    /// while its other values are strings.
    /// </summary>
    [System.Serializable]
    public class RawSaveFile {

        public string assigned;
        public string created;
        public string file;
        public string filename;
        public string mode;
        public string length;
        public Vector2 resolution;
        public string square;
        public string loaded;
        public string linked;
        public string bytes;
        public string product1;
        public string product2;
        
    }

    /// <summary>
    /// DummyColourMap stores four texture references as untyped UnityEngine.Object. tileSize,
    /// tileOffset and normal_tileSize are Vector2.
    /// </summary>
    [System.Serializable]
    public class DummyColourMap {

        public string foldout;
        public UnityEngine.Object texture;
        public Vector2 tileSize;
        public string tileSize_link;
        public Vector2 tileSize_old;
        public Vector2 tileOffset;
        public Vector2 normal_tileSize; //normal bump tileSize
        public string strength;
        public string strength_splat;
        public UnityEngine.Object normal_texture;
        public UnityEngine.Object normalMap;
        public UnityEngine.Object height_texture;
        public UnityEngine.Object specular_texture;
        public string import_max_size_list;
        
    }


    /// <summary>
    /// DummyTerrain holds each terrain's settings inline, including its own Prearea, DummyColourMap
    /// and RawSaveFile.
    /// </summary>
    [System.Serializable]
    public class DummyTerrain {

        public string active;
        public string foldout;
        public string index;
        public string index_old;
        public string on_row;
        public Color color_terrain;
        public string copy_terrain;
        public string copy_terrain_settings;

        public UnityEngine.Object rtp_script;
        /// <summary>
        /// splat_alpha is a string array. ColorGlobal next to it is an object reference.
        /// </summary>
        public string[] splat_alpha;
        public UnityEngine.Object ColorGlobal;

        public UnityEngine.Object terrain;
        public UnityEngine.Object parent;
        public string name;
        public Prearea prearea;
        /// <summary>
        /// The three prototype lists are string arrays and hold no asset references themselves.
        /// </summary>
        public string[] splatPrototypes;
        public DummyColourMap colormap;
        public string splats_foldout;
        public Rect splat_rect;
        public string[] treePrototypes;
        public string trees_foldout;
        public string[] detailPrototypes;
        public string details_foldout;
        public string[] splat;
        public string[] splat_layer;
        public string splat_length;
        public string[] color;
        public string[] color_layer;
        public string color_length;
        public string[] grass; 
        /// <summary>
        /// These resolution-list fields reuse names from the root, but there they are string arrays
        /// and here they are single strings.
        /// </summary>
        public string heightmap_resolution_list;
        public string splatmap_resolution_list;
        public string basemap_resolution_list;
        public string detailmap_resolution_list;
        public string detail_resolution_per_patch_list;
        public Vector3 size;
        public string size_xz_link; // Serialize any name != "xz_link" 
        public string tile_x;
        public string tile_z;
        /// <summary>
        /// tiles is a Vector2, while tile_x and tile_z above it are separate strings.
        /// </summary>
        public Vector2 tiles;
        public Rect rect;
        public string data_foldout;
        public Vector3 scale;
        public string maps_foldout;
        public string settings_foldout;
        public string resolution_foldout;
        public string scripts_foldout;
        public string reset_foldout;
        public string size_foldout;
        public string raw_file_index;
        public RawSaveFile raw_save_file;
        public string heightmap_resolution;
        public string splatmap_resolution;
        public string detail_resolution;
        public string detail_resolution_per_patch;
        public string basemap_resolution;
        public string size_synchronous;
        public string resolutions_synchronous;
        public string splat_synchronous;
        public string tree_synchronous;
        public string detail_synchronous;
        /// <summary>
        /// The three conversion fields are Vector2 and are stored independently of the resolution
        /// strings.
        /// </summary>
        public Vector2 splatmap_conversion;
        public Vector2 heightmap_conversion;
        public Vector2 detailmap_conversion;        
        public string splat_foldout;        
        public string tree_foldout;
        public string tree_length;
        public string detail_foldout;
        public string detail_scale;
        public string base_terrain_foldout;
        public string tree_detail_objects_foldout;
        public string wind_settings_foldout;
        public string settings_all_terrain;

        /// <summary>
        /// These terrain rendering settings are all strings, including distances and counts.
        /// </summary>
        public string heightmapPixelError;
        public string heightmapMaximumLOD; 
        public string castShadows;
        public string basemapDistance;
        public string treeDistance;
        public string detailObjectDistance;
        public string detailObjectDensity;
        public string treeMaximumFullLODCount;
        public string treeBillboardDistance;
        public string treeCrossFadeLength;
        public string draw;
        public string editor_draw;
        public UnityEngine.Object script_terrainDetail;
        public UnityEngine.Object script_triplanar;
        public string settings_runtime;
        public string settings_editor;
        public string wavingGrassSpeed;
        public string wavingGrassAmount;
        public string wavingGrassStrength;
        /// <summary>
        /// wavingGrassTint is a Color. The other waving grass values are strings.
        /// </summary>
        public Color wavingGrassTint;
        
    }

    /// <summary>
    /// SwapTree nests its own PrecolourRange and Prefilter. min_distance and mesh_size are Vector3.
    /// </summary>
    [System.Serializable]
    public class SwapTree {

        public string foldout;
        public string interface_display;
        public string prototypeindex;
        public string placed;
        public string swap_text;
        public string swap_select;
        public string copy_select;
        public Color color_tree;
        public PrecolourRange precolor_range;
        public string scale_foldout;
        public string link_start;
        public string link_end;
        public string width_start;
        public string width_end;
        public string height_start;
        public string height_end;
        public string unlink;
        public string random_position;
        public string distance_foldout;
        public Vector3 min_distance;
        public string distance_level;
        public string distance_mode;
        public string distance_rotation_mode;
        public string distance_include_scale;
        public string distance_include_scale_group;
        public string data_foldout;
        public string mesh_length;
        public string mesh_triangles;
        public string mesh_combine;
        public Vector3 mesh_size;
        public string[] objects_placed;
        public Prefilter prefilter;

    }

    /// <summary>
    /// DummyObjectInfo pairs two Vector3 minimum distances with string modes for distance and
    /// rotation.
    /// </summary>
    [System.Serializable]
    public class DummyObjectInfo {

        public Vector3 position;
        public Vector3 rotation;
        public Vector3 min_distance;
        public Vector3 min_distance_rotation_group;
        public string distance_mode;
        public string distance_rotation;
        public string rotation_group;

    }

    /// <summary>
    /// DummyTextureTool owns a Preimage and its own PrecolourRange. The Preimage carries another
    /// PrecolourRange, so this tool stores two separate ones.
    /// </summary>
    [System.Serializable]
    public class DummyTextureTool {

        public string active;
        public Preimage preimage;
        public Vector2 resolution_display;
        public string scale;
        public Rect rect;
        public PrecolourRange precolor_range;

    }

    /// <summary>
    /// DummyPatternTool holds a string array of patterns plus one inline DummyPattern in
    /// current_pattern.
    /// </summary>
    [System.Serializable]
    public class DummyPatternTool {

        public string active;
        public Vector2 resolution_display;
        public string scale;
        public string clear;
        public string first;
        public string place_total;
        public UnityEngine.Object output_texture;
        public Vector2 output_resolution;
        public string[] patterns;

        public DummyPattern current_pattern;

        /// <summary>
        /// DummyPattern keeps its scale, pivot and current position as Vector2 and its colour as
        /// Color. The rest, including the placement limits, are strings, and it has its own
        /// PrecolourRange.
        /// </summary>
        [System.Serializable]
        public class DummyPattern {

            public string active;
            public string foldout;
            public string[] pattern_placed;
            public string output;
            public string current_x;
            public string current_y;
            public string start_x;
            public string start_y;
            public string width;
            public string height;
            public string width2;
            public string height2;
            public string count_x;
            public string count_y;
            public Vector2 scale;
            public Vector2 scale_start;
            public Vector2 scale_end;
            public string scale_link;
            public string scale_link_start_y;
            public string scale_link_end_y;
            public string scale_link_start_z;
            public string scale_link_end_z;
            public string link_scale;
            public Color color;
            public string strength;
            public string rotate;
            public string rotation;
            public string rotation_start;
            public string rotation_end;
            public Vector2 current;
            public Vector2 pivot;
            public PrecolourRange precolor_range;
            public string break_x;
            public UnityEngine.Object input_texture;
            public string min_distance_x;
            public string min_distance_y;
            public string min_distance;
            public string distance_global;
            public string place_max;
            public string placed_max;

        }

        /// <summary>
        /// These two fields belong to DummyPatternTool, not DummyPattern. The nested class
        /// declaration above them is not a field and does not affect the stored layout.
        /// </summary>
        public string export_file;
        public string export_path;

    }

    /// <summary>
    /// DummyHeightMapTool nests DummyPerlin and a RawSaveFile, and holds two texture references.
    /// </summary>
    [System.Serializable]
    public class DummyHeightMapTool {

        public string active;
        public Vector2 resolution_display;
        public string scale;
        public string clear;
        public string first;
        public string place_total;
        public string pow_strength;
        public string scroll_offset;
        public DummyPerlin perlin; 
        public UnityEngine.Object output_texture;
        public UnityEngine.Object preview_texture;
        public string output_resolution;
        public string preview_resolution;
        public string preview_resolution_slider;
        public string export_file;
        public string export_path;
        public string export_mode;
        public RawSaveFile raw_save_file;

        /// <summary>
        /// DummyPerlin stores frequency, amplitude and octaves as strings, with a Precurve and two
        /// Vector2 offsets.
        /// </summary>
        [System.Serializable]
        public class DummyPerlin { 

            public string frequency;
            public string amplitude;
            public string octaves;
            public Precurve precurve;
            public Vector2 offset;
            public Vector2 offset_begin;
            public Rect curve_menu_rect;

        }

    }

    /// <summary>
    /// DummySettings declares its nested DummyColours type first. Only the fields after it are
    /// stored, starting with cull_optimizer.
    /// </summary>
    [System.Serializable]
    public class DummySettings {

        /// <summary>
        /// DummyColours is mostly Color fields. backgroundActive is the one string among them.
        /// </summary>
        [System.Serializable]
        public class DummyColours {

            public Color backgroundColor;
            public string backgroundActive;
            public Color color_description;
            public Color color_layer;
            public Color color_filter;
            public Color color_subfilter;
            public Color color_colormap;
            public Color color_splat;
            public Color color_tree;
	        public Color color_tree_precolor_range;
	        public Color color_tree_filter;
	        public Color color_tree_subfilter;
            public Color color_grass;
            public Color color_object;
            public Color color_terrain;

            
        }

        /// <summary>
        /// Unity writes fields in declaration order, so putting any field above this one changes
        /// which key comes first.
        /// </summary>
        public string cull_optimizer; //First key must be cull_optimizer !!
        public Rect area_max;
        public DummyColours color;

        public string color_scheme_display;
        public string color_scheme_display_foldout;
        public string toggle_text_no;
        public string toggle_text_short;
        public string toggle_text_long;
        public string tooltip_text_no;
        public string tooltip_text_short;
        public string tooltip_text_long;
        public string tooltip_mode;
        public string mac_mode;
        public string remarks;
        public string tips;
        public string tip_local_area_foldout;
        public string tip_local_area_text;
        public string prelayers_linked;
        public string filters_linked;
        public string subfilters_linked;
        public string database_display;
        public string filter_foldout_index;
        public string subfilter_foldout_index;
        public string update_display;
        public string update_display2;
        public string update_version;
        public string update_version2;
        public string old_version;
        public string new_version;
        public string[] update;
        public string time_out;
        public string project_prefab;
        public string copy_terrain_material;

        public string grass_density;
        public string smooth_angle;
        public string round_angle;
        public string resolution_density;
        public string resolution_density_min;
        public string resolution_density_conversion;
        public string run_in_background;
        public string display_bar_auto_generate;
        public string global_height_strength;
        public string global_height_level;
        public string global_degree_strength;
        public string global_degree_level;
        public string global_parameters;
        public string triplanar;

        /// <summary>
        /// The two AutoSearch instances are independent and configured apart from any Preimage's
        /// auto_search.
        /// </summary>
        public AutoSearch colormap_auto_search;
        public AutoSearch normalmap_auto_search;
        public string colormap;
        public string colormap_auto_assign;
        public string colormap_assign;
        public string normalmap;
        public string normalmap_auto_assign;

        public string top_height;
        public Rect top_rect;
        public string color_scheme;
        public string box_scheme;
        public string display_color_curves;
        public string display_mix_curves;
        public string display_log;
        public string display_filename;
        public string filter_select_text;
        public string display_short_terrain;
        public string loading;
        public string tabs;
        public string ipr;
        public string button_globe;
        public string help_splat_textures_foldout;
        public string help_grass_foldout;
        public string help_heightmap_layer_foldout;
        public string terrain_settings;
        public string terrain_settings_foldout;
        public string editor_basemap_distance_max;
        public string editor_detail_distance_max;
        public string editor_tree_distance_max;
        public string editor_fade_length_max;
        public string editor_mesh_trees_max;
        public string runtime_basemap_distance_max;
        public string runtime_detail_distance_max;
        public string runtime_tree_distance_max;
        public string runtime_fade_length_max; 
        public string runtime_mesh_trees_max;
        public string terrain_tiles_max;
        public string settings_editor;
        public string settings_runtime;
        public string auto_fit_terrains;

        /// <summary>
        /// color_splatPrototypes is an array of DummyColourMap. Each entry stores its own texture
        /// references and tile sizes.
        /// </summary>
        public DummyColourMap[] color_splatPrototypes;
        public string splat_apply_all;
        public string stitch_heightmap;
        public string stitch_splatmap;
        public string raw_search_pattern;
        public string raw_search_filename;
        public string raw_search_extension;

        public string tree_button;
        /// <summary>
        /// treemap and grassmap are string arrays. The foldout and active fields beside them are
        /// single strings.
        /// </summary>
        public string[] treemap;
        public string tree_foldouts;
        public string tree_actives;
        public string grass_button;
        public string[] grassmap;
        public string grass_foldouts;
        public string grass_actives;
        public string runtime_create_terrain;
        public string direct_colormap;

        

        /// <summary>
        /// The three measure_distance references are object fields, while measure_distance_mode and
        /// measure_distance are strings.
        /// </summary>
        public Object measure_distance_prefab;
        public Object measure_distance1;
        public Object measure_distance2;
        public string measure_distance_mode;
        public string measure_distance;

        /// <summary>
        /// The load_ fields are strings like the other settings and are parsed wherever they are
        /// used as switches.
        /// </summary>
        public string load_colormap;
        public string load_normalmap;
        public string load_treemap;
        public string load_controlmap;
        public string load_bumpglobal;
        public string load_layers;
        public string load_layers_settings;


    }

}
