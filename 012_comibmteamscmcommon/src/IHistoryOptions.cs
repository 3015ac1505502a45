/*
 * Declares options with one read-write integer setting, EntriesToShow, and nothing else.
 */
namespace com.ibm.team.scm.common {

    public interface IHistoryOptions {

        int EntriesToShow { get; set; }
    }
}
