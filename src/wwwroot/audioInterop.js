// Plays a sound file for AudioInterop.cs.
export function play(file) {
    return new Audio(file).play();
}
