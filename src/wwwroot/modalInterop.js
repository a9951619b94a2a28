// Bootstrap's modal for Modal.cs.
import { bootstrapInterop } from './bootstrapInterop.js';

export const { initialize, show, hide, toggle } = bootstrapInterop('Modal', 'modal');
