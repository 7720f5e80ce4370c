#pragma warning disable 1591

namespace BrivaVel {
	
	
	/// <summary>
	///  This class was automatically created by the aapt tool from the resource data it found.  It
	///  should not be modified by hand.
	/// </summary>
	// Aapt automatically generates this class. It should not be changed or extended.
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.1.111")]
	public partial class Resource {
		
		static Resource() {
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
		
		public partial class Attribute {
			
			static Attribute() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Attribute() {
			}
		}
		
		public class Boolean {
			
			// aapt resource value: 0x7f050000
			public const int abc_action_bar_embed_tabs = 2131034112;
			
			// aapt resource value: 0x7f050001
			public const int abc_config_actionMenuItemAllCaps = 2131034113;
			
			// aapt resource value: 0x7f050002
			public const int mtrl_btn_textappearance_all_caps = 2131034114;
			
			static Boolean() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Boolean() {
			}
		}
		
		public partial class Color {
			
			// aapt resource value: 0x7f060000
			public const int colorPrimaryDark = 2131099648;
		}
		
		public class Id {
			
			// aapt resource value: 0x7f080000
			public const int fab = 2131230720;
			
			// aapt resource value: 0x7f080001
			public const int myLinearLayoutWebChromClient = 2131230721;
			
			// aapt resource value: 0x7f080002
			public const int mySwipeRefreshlayout = 2131230722;
			
			// aapt resource value: 0x7f080003
			public const int progressBar = 2131230723;
			
			// aapt resource value: 0x7f080004
			public const int web_view = 2131230724;
			
			static Id() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Id() {
			}
		}
		
		public class Layout {
			
			// aapt resource value: 0x7f0b0000
			public const int activity_main = 2131427328;
			
			// aapt resource value: 0x7f0b0001
			public const int error_screen = 2131427329;
			
			static Layout() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout() {
			}
		}
		
		public class String {
			
			// aapt resource value: 0x7f0f0000
			public const int AutoLogoutBecauseOfPassword = 2131689472;
			
			// aapt resource value: 0x7f0f0001
			public const int BiometricNotOptional = 2131689473;
			
			// aapt resource value: 0x7f0f0002
			public const int BiometricNotReg = 2131689474;
			
			// aapt resource value: 0x7f0f0003
			public const int BiometricReason = 2131689475;
			
			// aapt resource value: 0x7f0f0004
			public const int BiometricTitle = 2131689476;
			
			// aapt resource value: 0x7f0f0005
			public const int app_name = 2131689477;
			
			// aapt resource value: 0x7f0f0006
			public const int cancel = 2131689478;
			
			static String() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String() {
			}
		}
		
		public class Style {
			
			// aapt resource value: 0x7f100000
			public const int AppTheme1 = 2131755008;
			
			static Style() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style() {
			}
		}
	}
}
#pragma warning restore 1591
