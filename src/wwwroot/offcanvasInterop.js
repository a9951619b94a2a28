// Bootstrap's offcanvas for Offcanvas.razor.cs.
import { bootstrapInterop } from './bootstrapInterop.js';

export const { initialize, show, hide, toggle } = bootstrapInterop('Offcanvas', 'offcanvas');
