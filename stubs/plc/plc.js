// Stand-in for the PLC: a small OPC UA server on node-opcua-server that serves the tags named on its
// command line and keeps what is written to them, so that the client can be run without a real PLC.
//   node plc.js PORT NAMESPACE NAME:TYPE[=VALUE] ...
// Each tag is served as ns=NAMESPACE;s=NAME with the OPC UA type that the client writes for its Data Type.
// TIME and TIME_OF_DAY hold milliseconds.
import { OPCUAServer } from "node-opcua-server";
import { StatusCodes } from "node-opcua-status-code";
import { DataType, Variant } from "node-opcua-variant";

const types = {
    BOOL: "Boolean", BYTE: "Byte", USINT: "Byte", SINT: "SByte", INT: "Int16", UINT: "UInt16", WORD: "UInt16",
    DINT: "Int32", DWORD: "UInt32", UDINT: "UInt32", TIME: "UInt32", TIME_OF_DAY: "UInt32", REAL: "Float",
    LREAL: "Double", DATE: "DateTime", DATE_AND_TIME: "DateTime", STRING: "String"
};

// A starting value as text: true/false, a number, a date, text, or hh:mm:ss[.fff] for TIME and TIME_OF_DAY.
function parse(type, text = "") {
    if (type === "BOOL") return text === "true";
    if (type === "STRING") return text;
    if (type.startsWith("DATE")) return new Date(text || 0);
    if (type.startsWith("TIME") && text.includes(":")) {
        const [hours, minutes, seconds] = text.split(":").map(Number);
        return Math.round(((hours * 60 + minutes) * 60 + seconds) * 1000);
    }
    return Number(text);
}

const [port, namespaceIndex, ...tags] = process.argv.slice(2);
const server = new OPCUAServer({ port: Number(port), allowAnonymous: true });
await server.initialize();
const addressSpace = server.engine.addressSpace;
let namespace = addressSpace.getOwnNamespace();
while (namespace.index < Number(namespaceIndex)) {
    namespace = addressSpace.registerNamespace("urn:plc-stand-in:" + (namespace.index + 1));
}
const plc = namespace.addObject({ organizedBy: addressSpace.rootFolder.objects, browseName: "PLC" });
for (const tag of tags) {
    const [, name, type, text] = tag.match(/^([^:]+):([A-Z_]+)(?:=(.*))?$/);
    const dataType = DataType[types[type]];
    let value = parse(type, text);
    namespace.addVariable({
        componentOf: plc,
        browseName: name,
        nodeId: "s=" + name,
        dataType: types[type],
        minimumSamplingInterval: 100,
        accessLevel: "CurrentRead | CurrentWrite",
        userAccessLevel: "CurrentRead | CurrentWrite",
        value: {
            get: () => new Variant({ dataType, value }),
            set: (variant) => {
                if (variant.dataType !== dataType) return StatusCodes.BadTypeMismatch;
                value = variant.value;
                return StatusCodes.Good;
            }
        }
    });
}
await server.start();
console.log("PLC stand-in listening on " + server.getEndpointUrl());
