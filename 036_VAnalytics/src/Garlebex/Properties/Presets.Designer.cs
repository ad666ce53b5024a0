namespace Garlebex.Properties {
    
    
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Presets {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Presets() {
        }
        
        /// <summary>
        ///   Возврат кэшированного экземпляра ResourceManager, используемого этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Garlebex.Properties.Presets", typeof(Presets).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {
        ///    /&apos;pipeline&apos;: [
        ///        {
        ///            /&apos;input&apos;: [
        ///                {
        ///                    /&apos;@name&apos;: /&apos;start&apos;/,
        ///                    /&apos;@type&apos;: /&apos;video&apos;/
        ///                }
        ///            ],
        ///            /&apos;filter&apos;: [
        ///                {
        ///                    /&apos;@name&apos;: /&apos;input_module_color_on_gpu&apos;/,
        ///                    /&apos;option&apos;: [
        ///                        {
        ///                            /&apos;@name&apos;: /&apos;max_simultaneous_classifications&apos;/,
        ///                            /&apos;@value&apos;: /&apos;MAX_SIMULTAN [остаток строки не уместился]&quot;;.
        /// </summary>
        internal static string ai_default {
            get {
                return ResourceManager.GetString("ai_default", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 
        ///
        ///ai_human_tilted
        ///
        ///{
        ///    /&apos;pipeline&apos;: [
        ///        {
        ///            /&apos;input&apos;: [
        ///                {
        ///                    /&apos;@name&apos;: /&apos;start&apos;/,
        ///                    /&apos;@type&apos;: /&apos;video&apos;/
        ///                }
        ///            ],
        ///            /&apos;filter&apos;: [
        ///                {
        ///                    /&apos;@name&apos;: /&apos;input_module_color_on_gpu&apos;/,
        ///                    /&apos;option&apos;: [
        ///                        {
        ///                            /&apos;@name&apos;: /&apos;max_simultaneous_classifications&apos;/,
        ///                            /&apos;@value&apos;: /&apos;MAX_SIMU [остаток строки не уместился]&quot;;.
        /// </summary>
        internal static string ai_human_tilted {
            get {
                return ResourceManager.GetString("ai_human_tilted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {
        ///    /&apos;pipeline&apos;: [
        ///        {
        ///            /&apos;input&apos;: [
        ///                {
        ///                    /&apos;@name&apos;: /&apos;start&apos;/,
        ///                    /&apos;@type&apos;: /&apos;video&apos;/
        ///                }
        ///            ],
        ///            /&apos;filter&apos;: [
        ///                {
        ///                    /&apos;@name&apos;: /&apos;input_module_color&apos;/,
        ///                    /&apos;option&apos;: [
        ///                        {
        ///                            /&apos;@name&apos;: /&apos;max_simultaneous_classifications&apos;/,
        ///                            /&apos;@value&apos;: /&apos;MAX_SIMULTANEOUS_CLASSI [остаток строки не уместился]&quot;;.
        /// </summary>
        internal static string ai_overhead {
            get {
                return ResourceManager.GetString("ai_overhead", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 
        ///
        ///ai_overhead_strict_tw_direction
        ///
        ///{
        ///    /&apos;pipeline&apos;: [
        ///        {
        ///            /&apos;input&apos;: [
        ///                {
        ///                    /&apos;@name&apos;: /&apos;start&apos;/,
        ///                    /&apos;@type&apos;: /&apos;video&apos;/
        ///                }
        ///            ],
        ///            /&apos;filter&apos;: [
        ///                {
        ///                    /&apos;@name&apos;: /&apos;input_module_color&apos;/,
        ///                    /&apos;option&apos;: [
        ///                        {
        ///                            /&apos;@name&apos;: /&apos;max_simultaneous_classifications&apos;/,
        ///                            /&apos;@value&apos;: /&apos;MAX_SIMULTANEOUS_CLASSIFICATIONS&apos;/,
        ///                           [остаток строки не уместился]&quot;;.
        /// </summary>
        internal static string ai_overhead_strict_tw_direction {
            get {
                return ResourceManager.GetString("ai_overhead_strict_tw_direction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 
        ///
        ///angle_hi_sen
        ///
        ///{
        ///    /&apos;trajectory&apos;: {
        ///        /&apos;@min_length_on_backward_motion&apos;: /&apos;10&apos;/,
        ///        /&apos;@motion_by_max&apos;: /&apos;MJPEG_MAX&apos;/,
        ///        /&apos;@enable_prediction&apos;: /&apos;YES&apos;/,
        ///        /&apos;@max_lost_frames&apos;: /&apos;60&apos;/,
        ///        /&apos;@match_type&apos;: /&apos;MATCH_FEATURE_WITH_MOTION&apos;/,
        ///        
        ///        /&apos;@min_similarity&apos;: /&apos;0.9&apos;/,
        ///        /&apos;@ [остаток строки не уместился]&quot;;.
        /// </summary>
        internal static string angle_hi_sen {
            get {
                return ResourceManager.GetString("angle_hi_sen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to angle_lo_sen.
        /// </summary>
        internal static string angle_lo_sen {
            get {
                return ResourceManager.GetString("angle_lo_sen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {
        ///    /&apos;filter&apos;: [
        ///        {
        ///            /&apos;@name&apos;: /&apos;preprocess&apos;/,
        ///            /&apos;option&apos;: [
        ///                {
        ///                    /&apos;@name&apos;: /&apos;area&apos;/,
        ///                    /&apos;@max_value&apos;: /&apos;1.0&apos;/,
        ///                    /&apos;@min_value&apos;: /&apos;0.0165&apos;/
        ///                },
        ///                {
        ///                    /&apos;@name&apos;: /&apos;aspect_ratio&apos;/,
        ///                    /&apos;@max_value&apos;: /&apos;0.333&apos;/,
        ///                    /&apos;@min_value&apos;: /&apos;0.05&apos;/
        ///                }
        ///            ]
        ///        },
        ///        {
        ///            /&apos;@name&apos;: /&apos;preprocess_threshold&apos;/,
        ///            /&apos;option&apos;: [
        ///                {
        ///                    /&apos;@name&apos;: /&apos;cols&apos;/,
        ///                    /&apos;@value&apos;: /&apos;24&apos;/
        ///                },
        ///                {
        ///                    /&apos;@name&apos;: /&apos;history&apos;/,
        ///                    /&apos;@value&apos;: /&apos;150&apo [остаток строки не уместился]&quot;;.
        /// </summary>
        internal static string Default {
            get {
                return ResourceManager.GetString("Default", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {
        ///    /&apos;pipeline&apos;: [
        ///        {
        ///            /&apos;input&apos;: [
        ///                {
        ///                    /&apos;@name&apos;: /&apos;start&apos;/,
        ///                    /&apos;@type&apos;: /&apos;video&apos;/
        ///                }
        ///            ],
        ///            /&apos;filter&apos;: [
        ///                {
        ///                    /&apos;@name&apos;: /&apos;input_module_color&apos;/,
        ///                    /&apos;option&apos;: [
        ///                        {
        ///                            /&apos;@name&apos;: /&apos;max_simultaneous_classifications&apos;/,
        ///                            /&apos;@value&apos;: /&apos;MAX_SIMULTANEOUS_CLASSI [остаток строки не уместился]&quot;;.
        /// </summary>
        internal static string face {
            get {
                return ResourceManager.GetString("face", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 
        ///
        ///overhead_static_tracker_lo_sen
        ///
        ///{
        ///    /&apos;trajectory&apos;: {
        ///        /&apos;@min_length_on_backward_motion&apos;: /&apos;-1&apos;/,
        ///        /&apos;@motion_by_max&apos;: /&apos;MJPEG_MAX&apos;/,
        ///        /&apos;@enable_prediction&apos;: /&apos;NO&apos;/,
        ///        /&apos;@max_lost_frames&apos;: /&apos;30&apos;/,
        ///        /&apos;@match_type&apos;: /&apos;MATCH_FEATURE_WITH_MOTION&apos;/,
        ///        /&apos;@min_similarity&apos;: /&apos;0.75&apos;/,
        ///        /&apos;@min_similarity_wi [остаток строки не уместился]&quot;;.
        /// </summary>
        internal static string overhead_static_tracker_lo_sen {
            get {
                return ResourceManager.GetString("overhead_static_tracker_lo_sen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 
        ///
        ///overhead_very_lo_sen
        ///
        ///{
        ///    /&apos;trajectory&apos;: {
        ///        /&apos;@min_length_on_backward_motion&apos;: /&apos;-1&apos;/,
        ///        /&apos;@motion_by_max&apos;: /&apos;MJPEG_MAX&apos;/,
        ///        /&apos;@enable_prediction&apos;: /&apos;NO&apos;/,
        ///        /&apos;@max_lost_frames&apos;: /&apos;1&apos;/,
        ///        /&apos;@match_type&apos;: /&apos;MATCH_FEATURE_WITH_MOTION&apos;/,
        ///        /&apos;@min_similarity&apos;: /&apos;0.9&apos;/,
        ///        /&apos;@min_similarity [остаток строки не уместился]&quot;;.
        /// </summary>
        internal static string overhead_very_lo_sen {
            get {
                return ResourceManager.GetString("overhead_very_lo_sen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {
        ///    /&apos;object_tracking&apos;: {
        ///        /&apos;@shrink_rect_right&apos;: /&apos;15&apos;/,
        ///        /&apos;@shrink_rect_left&apos;: /&apos;15&apos;/,
        ///        /&apos;@shrink_rect_top&apos;: /&apos;1&apos;/,
        ///        /&apos;@shrink_rect_bottom&apos;: /&apos;2&apos;/,
        ///        /&apos;@trajectory&apos;: {
        ///            /&apos;@max_trajectory_length&apos;: /&apos;-1&apos;/,
        ///            /&apos;@min_trajectory_length&apos;: /&apos;0&apos;/,
        ///            /&apos;@min_length_on_backward_motion&apos;: /&apos;4&apos;/,
        ///            /&apos;@motion_by_max&apos;: /&apos;MJPEG_MAX&apos;/,
        ///            /&apos;@enable_predicti [остаток строки не уместился]&quot;;.
        /// </summary>
        internal static string top {
            get {
                return ResourceManager.GetString("top", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 
        ///
        ///top_corr_tr
        ///
        ///{
        ///    /&apos;object_tracking&apos;: {
        ///        /&apos;@shrink_rect_right&apos;: /&apos;15&apos;/,
        ///        /&apos;@shrink_rect_left&apos;: /&apos;15&apos;/,
        ///        /&apos;@shrink_rect_top&apos;: /&apos;1&apos;/,
        ///        /&apos;@shrink_rect_bottom&apos;: /&apos;2&apos;/,
        ///        /&apos;@trajectory&apos;: {
        ///            /&apos;@max_trajectory_length&apos;: /&apos;-1&apos;/,
        ///            /&apos;@min_trajectory_length&apos;: /&apos;0&apos;/,
        ///            /&apos;@min_length_on_backward_motion&apos;: /&apos;4&apos;/,
        ///            /&apos;@motion_by_max&apos;: /&apos;MJPEG_MAX&apos;/,
        ///            /&apos;@ [остаток строки не уместился]&quot;;.
        /// </summary>
        internal static string top_corr_tr {
            get {
                return ResourceManager.GetString("top_corr_tr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {
        ///    /&apos;object_tracking&apos;: {
        ///        /&apos;@shrink_rect_right&apos;: /&apos;15&apos;/,
        ///        /&apos;@shrink_rect_left&apos;: /&apos;15&apos;/,
        ///        /&apos;@shrink_rect_top&apos;: /&apos;1&apos;/,
        ///        /&apos;@shrink_rect_bottom&apos;: /&apos;2&apos;/,
        ///        /&apos;@trajectory&apos;: {
        ///            /&apos;@max_trajectory_length&apos;: /&apos;-1&apos;/,
        ///            /&apos;@min_trajectory_length&apos;: /&apos;0&apos;/,
        ///            /&apos;@min_length_on_backward_motion&apos;: /&apos;10&apos;/,
        ///            /&apos;@motion_by_max&apos;: /&apos;MJPEG_MAX&apos;/,
        ///            /&apos;@enable_ [остаток строки не уместился]&quot;;.
        /// </summary>
        internal static string top_hi_sen {
            get {
                return ResourceManager.GetString("top_hi_sen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {
        ///    /&apos;object_tracking&apos;: {
        ///        /&apos;@shrink_rect_right&apos;: /&apos;15&apos;/,
        ///        /&apos;@shrink_rect_left&apos;: /&apos;15&apos;/,
        ///        /&apos;@shrink_rect_top&apos;: /&apos;1&apos;/,
        ///        /&apos;@shrink_rect_bottom&apos;: /&apos;2&apos;/,
        ///        /&apos;@trajectory&apos;: {
        ///            /&apos;@max_trajectory_length&apos;: /&apos;-1&apos;/,
        ///            /&apos;@min_trajectory_length&apos;: /&apos;0&apos;/,
        ///            /&apos;@min_length_on_backward_motion&apos;: /&apos;10&apos;/,
        ///            /&apos;@motion_by_max&apos;: /&apos;MJPEG_MAX&apos;/,
        ///            /&apos;@enable_ [остаток строки не уместился]&quot;;.
        /// </summary>
        internal static string top_lo_sen {
            get {
                return ResourceManager.GetString("top_lo_sen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {
        ///    /&apos;object_tracking&apos;: {
        ///        /&apos;@shrink_rect_right&apos;: /&apos;13&apos;/,
        ///        /&apos;@shrink_rect_left&apos;: /&apos;13&apos;/,
        ///        /&apos;@shrink_rect_top&apos;: /&apos;0&apos;/,
        ///        /&apos;@shrink_rect_bottom&apos;: /&apos;2&apos;/,
        ///        /&apos;@trajectory&apos;: {
        ///            /&apos;@min_length_on_backward_motion&apos;: /&apos;7&apos;/,
        ///            /&apos;@min_trajectory_length&apos;: /&apos;55&apos;/,
        ///            /&apos;@enable_prediction&apos;: /&apos;NO&apos;/,
        ///            /&apos;@motion_by_max&apos;: /&apos;INVARIANT_MOTION&apos;/,
        ///            /&apos;@smooth_period&apos;: /&apos;11&apos;/,
        ///            /&apos;@min_similari [остаток строки не уместился]&quot;;.
        /// </summary>
        internal static string top_queue {
            get {
                return ResourceManager.GetString("top_queue", resourceCulture);
            }
        }
    }
}
