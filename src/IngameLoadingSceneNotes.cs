using SEQ.Native;

namespace Quaretra {

public partial class IngameLoadingScene : Scene {

    // load: 인게임 악보 (처리) - one event of the sequence into its note
    unsafe private void OnLoading_10_PlayNotes_UnsafeCode_Step2( bool[] usedChannels, int i, float noteSync, float cali ) {
        SEQEvent* seqEvent = Datas.LoadedContext.GetEvent( i );
        Note note = new Note( i, *seqEvent, usedChannels, Datas.LoadedContext, noteSync, cali );
        Datas.LoadedNotes[i] = note;

        // Play notes are counted for the score; the single ones are the candidates for special notes.
        if ( note.IsPlayNote ) {
            ++Datas.LoadedPlayNoteCount;
            if ( !note.IsLongNote ) {
                Datas.LoadedSingleNotes.Add( note );
            }
        }
    }
}
}
