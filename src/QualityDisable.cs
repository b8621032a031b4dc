/*
 * Declares an ALTBehaviour subclass that adds no fields or methods.
 */
namespace LORVINEX {
	public class QualityDisable : ALTBehaviour {
	};
}
