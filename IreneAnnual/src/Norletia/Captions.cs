/*
 * Static caption lookups, each passing a Spanish and an English text to
 * TranslationHelper.SelectText, which picks the text returned.
 */
namespace Norletia {

	internal static class Captions {

		internal static string ConnectionSuccessText() {
			return Peltenor.TranslationHelper.SelectText("Conexión Exitosa", "Successful Connection");
		}

		internal static string DiscountsText() {
			return Peltenor.TranslationHelper.SelectText("Descuentos", "Discounts");
		}

		internal static string OrdersText() {
			return Peltenor.TranslationHelper.SelectText("Comandas", "Orders");
		}

		internal static string DishesText() {
			return Peltenor.TranslationHelper.SelectText("Platos", "Dishes");
		}

		/// <summary>
		/// Both variants are the same word, so this caption reads the same in either language.
		/// </summary>
		internal static string CombosText() {
			return Peltenor.TranslationHelper.SelectText("Combos", "Combos");
		}

		internal static string ComboDetailsText() {
			return Peltenor.TranslationHelper.SelectText("Detalles del Combo", "Combo Details");
		}

		/// <summary>
		/// This is the same word in both languages, like CombosText.
		/// </summary>
		internal static string PromoText() {
			return Peltenor.TranslationHelper.SelectText("Promo", "Promo");
		}

		internal static string AdditionsText() {
			return Peltenor.TranslationHelper.SelectText("Adicionales", "Additions");
		}
	}
}
